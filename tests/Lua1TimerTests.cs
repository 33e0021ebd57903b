/*
 * Checks named timers, frame time, time scale and clock readings from scripts. Timer tests step
 * EngineLoop a fixed number of frames and read results through Get and CheckVariable. At time
 * scale 1 a frame lasts 0.02 s, as the frame time test reads.
 */
using System;
using UnityEngine;
using Xunit;

// notes/lua.md §2 group 11 (lua1 job 10): timers and time.
public class Lua1TimerTests : Lua1Base
{
    [Fact]
    public void TimersDoneScriptRunsWhenItEnds()
    {
        // Four frames are 0.08 s, short of the 0.1 s fuse; after ten more the done script has run
        // once and no time remains.
        RunLUA lua = Lua("bomb", "obj.setTimer('fuse', 0.1, 'boom = (boom or 0) + 1')");
        EngineLoop.RunFrames(4);
        Assert.Equal("nil,false", Get(lua, "boom") + "," + Get(lua, "obj.timerDone('fuse')"));
        EngineLoop.RunFrames(10);
        Assert.Equal("1,true,0", Get(lua, "boom") + "," + Get(lua, "obj.timerDone('fuse')") + "," + Get(lua, "obj.getTimeLeft('fuse')"));
    }

    [Fact]
    public void TimersLoopPauseResetAndAreListed()
    {
        // The arguments after the script are loop and enabled: tick repeats, off starts disabled
        // and does not run, and once runs a single time.
        RunLUA lua = Lua("self", @"obj.setTimer('tick', 0.09, 'ticks = (ticks or 0) + 1', true) obj.setTimer('off', 0.01, 'off = 1', false, false)
            obj.setTimer('once', 0.01, 'once = (once or 0) + 1') obj.setTimer('mute', 0.01, '', true)");
        EngineLoop.RunFrames(25);
        Assert.Equal("4,nil,1", Get(lua, "ticks") + "," + Get(lua, "off") + "," + Get(lua, "once"));
        Assert.Equal("true,true,false,0", Get(lua, "obj.timerDone('mute')") + "," + Get(lua, "obj.timerLooping('tick')") + ","
            + Get(lua, "obj.timerEnabled('off')") + "," + Get(lua, "obj.getTimeLeft('mute')"));
        // Enabling off and resetting once each run their script again; the unlooped tick finishes,
        // and the deleted mute drops out of listTimers.
        lua.RunFunction("obj.enableTimer('off', true) obj.resetTimer('once') obj.loopTimer('tick', false) obj.deleteTimer('mute') obj.deleteTimer('none')");
        EngineLoop.RunFrames(10);
        Assert.Equal("1,2,true", Get(lua, "off") + "," + Get(lua, "once") + "," + Get(lua, "obj.timerDone('tick')"));
        string nl = Environment.NewLine;
        Assert.Equal("name: tick" + nl + "name: off" + nl + "name: once" + nl, lua.CheckVariable("obj.listTimers()"));
        Assert.Equal("false,-1", Get(lua, "obj.timerDone('none')") + "," + Get(lua, "obj.getTimeLeft('none')"));
        Assert.Contains("[self] No timer found by: none", Log);
    }

    [Fact]
    public void SettingATimerAgainStartsItOver()
    {
        RunLUA lua = Lua("self", "obj.setTimer('t', 1)");
        EngineLoop.RunFrames(25);
        // Twenty-five frames of 0.02 s leave 0.5 of 1 second; setting t again restarts it at the
        // full 2.
        Assert.Equal("0.5", lua.CheckVariable("string.format('%.1f', obj.getTimeLeft('t'))"));
        lua.RunFunction("obj.setTimer('t', 2)");
        Assert.Equal("2", Get(lua, "obj.getTimeLeft('t')"));
    }

    [Fact]
    public void FrameTimeAndTimeScaleAreReadAndClamped()
    {
        RunLUA lua = Lua("self", "a = obj.getDT() obj.setTimeScale(2)");
        EngineLoop.RunFrames(2);
        lua.RunFunction("b = obj.getDT() c = obj.timeScale() obj.setTimeScale(50) d = obj.timeScale() obj.setTimeScale(0) e = obj.timeScale()");
        // The frame time doubles from 0.02 to 0.04 at scale 2. The scale is held within 0.1 and
        // 25, and the fixed step becomes 0.1 times 0.02.
        Assert.Equal("0.02,0.04,2,25,0.1", lua.CheckVariable("string.format('%.2f,%.2f,%g,%g,%g', a, b, c, d, e)"));
        Assert.Equal(0.1f * 0.02f, Time.fixedDeltaTime, 5);
    }

    [Fact]
    public void DateAndTimePartsComeFromTheClock()
    {
        DateTime now = DateTime.Now;
        RunLUA lua = Lua("self", "r = obj.getDate() .. '|' .. obj.getHours() * 60 + obj.getMinutes() .. '|' .. obj.getSeconds() .. '|' .. obj.getMilliseconds()");
        string[] r = Run(lua).Split('|');
        Assert.Equal(now.ToLongDateString(), r[0]);
        // A one-minute tolerance covers the clock rolling over between reading now and running the
        // script.
        Assert.InRange(int.Parse(r[1]) - (now.Hour * 60 + now.Minute), -1, 1);
        Assert.InRange(int.Parse(r[2]), 0, 59);
        Assert.InRange(int.Parse(r[3]), 0, 999);
        // Times compare as -1, 0 or 1; '10:00' equals '10:00:00', and the day-prefixed '1.00:00'
        // is later than '23:59'.
        Assert.Equal("-1,0,1", lua.CheckVariable("obj.compareTime('09:30', '10:00') .. ',' .. obj.compareTime('10:00', '10:00:00') .. ',' .. obj.compareTime('1.00:00', '23:59')"));
    }
}
