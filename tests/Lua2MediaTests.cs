/*
 * Checks that Lua scripts on a level object can load, play and tune audio and video and drive an
 * Animator through obj.* calls. Each test builds an object with Obj, advances the engine with
 * EngineLoop.RunFrames or RunUntil, and then reads the results back through Lua expressions
 * (CheckVariable, Get, Run) and the Unity components themselves. InLevel puts a file in the
 * current level's folder. Several tests also write a file of the same name into DataDir, so that
 * the clip length or URL shows which copy a load picked. Calls made without the needed component
 * are expected to return marker values and to log a "No … attached!" line.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Video;
using Xunit;

public class Lua2MediaTests : Lua2ABase
{
    /// <summary>
    /// Sets LevelHandler.EditorSaveLevel to "lvl" and writes the bytes to DataDir/lvl/file. It
    /// returns that full path so a test can compare it against the URL a load ends up using.
    /// </summary>
    string InLevel(string file, byte[] data)
    {
        LevelHandler.EditorSaveLevel = "lvl";
        Directory.CreateDirectory(Path.Combine(DataDir, "lvl"));
        File.WriteAllBytes(Path.Combine(DataDir, "lvl", file), data);
        return Path.Combine(DataDir, "lvl", file);
    }

    [Fact]
    public void ScriptLoadsPlaysAndTunesAudioFromTheLevelFolderFirst()
    {
        // The data-folder copy gives a 1 s clip and the level copy a 0.5 s clip, so the 0.5
        // asserted below shows that the level folder was searched first.
        File.WriteAllBytes(Path.Combine(DataDir, "beep.wav"), Wav(8000, 8000));
        InLevel("beep.wav", Wav(8000, 4000));
        // The second argument to loadAudio starts playback straight away; the next test shows that
        // a load without it stays silent.
        RunLUA lua = Obj("obj.loadAudio('beep.wav', true) obj.loopAudio(true) obj.setAudioVol(0.5) obj.setAudioPitch(2) obj.setAudioMinDist(2)"
            + " obj.setAudioMaxDist(20) obj.setStereoPan(-1)");
        EngineLoop.RunFrames(2);
        AudioSource src = lua.GetComponent<AudioSource>();
        Assert.Equal(0.5f, src.clip.length);
        // The expected string follows the table order: playing, looping, volume, pitch, min
        // distance, max distance, pan, spatial blend. The trailing 1 is the spatial blend after
        // loading, which the script never set.
        Assert.Equal("true true 0.5 2 2 20 -1 1", lua.CheckVariable("table.concat({tostring(obj.audioPlaying()), tostring(obj.audioLooping()), obj.getAudioVol(),"
            + " obj.getAudioPitch(), obj.audioMinDist(), obj.audioMaxDist(), obj.getStereoPan(), obj.getSpatialBlend()}, ' ')"));

        // stopAudio only stops playback; the spatial blend set just before it still reads 0.25.
        lua.RunFunction("obj.setSpatialBlend(0.25) obj.stopAudio()");
        Assert.Equal("false 0.25", lua.CheckVariable("tostring(obj.audioPlaying()) .. ' ' .. obj.getSpatialBlend()"));
    }

    [Fact]
    public void AudioFallsBackToTheDataFolderAndWaitsForPlay()
    {
        File.WriteAllBytes(Path.Combine(DataDir, "beep.wav"), Wav(8000, 8000));
        // The level folder exists but holds only other.wav, so beep.wav has to come from DataDir
        // (1 s clip). The failed play-on-load of missing.wav neither replaces that clip nor starts
        // it.
        InLevel("other.wav", Wav(8000, 100));
        RunLUA lua = Obj("obj.loadAudio('beep.wav') obj.loadAudio('missing.wav', true)");
        EngineLoop.RunFrames(2);
        Assert.Equal(1f, lua.m_AudioSource.clip.length);
        Assert.Equal("false", Get(lua, "obj.audioPlaying()"));
        lua.RunFunction("obj.playAudio()");
        Assert.Equal("true", Get(lua, "obj.audioPlaying()"));
    }

    [Fact]
    public void AudioGettersWithoutASourceLogAndSettersAddOne()
    {
        RunLUA lua = Obj("");
        EngineLoop.RunFrames(1);
        // With no AudioSource, volume and both distances read -1, pitch reads 1, pan and blend
        // read 0, and both flags read false. One log line is expected for these getters.
        Assert.Equal("-1 -1 -1 1 0 0 false false", lua.CheckVariable("table.concat({obj.getAudioVol(), obj.audioMinDist(), obj.audioMaxDist(), obj.getAudioPitch(),"
            + " obj.getStereoPan(), obj.getSpatialBlend(), tostring(obj.audioPlaying()), tostring(obj.audioLooping())}, ' ')"));
        Assert.Contains("[self] No audio player attached!", Log);
        // A setter with no source adds an AudioSource, and the volume stays at its default of 1.
        lua.RunFunction("obj.setAudioPitch(0.5)");
        Assert.Equal(0.5f, lua.GetComponent<AudioSource>().pitch);
        Assert.Equal(1f, lua.GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void ScriptLoadsPlaysLoopsAndStopsAVideoOnItsMesh()
    {
        // The same 16 zero bytes are written to both folders; only the resolved URL matters here,
        // and it must be the level copy.
        File.WriteAllBytes(Path.Combine(DataDir, "intro.mp4"), new byte[16]);
        string inLevel = InLevel("intro.mp4", new byte[16]);
        // The MeshRenderer is added so the VideoPlayer has a renderer to draw onto.
        RunLUA lua = Obj("obj.loadVideo('intro.mp4')", typeof(MeshRenderer));
        RunUntil(() => lua.m_Video != null && lua.m_Video.isPlaying);
        VideoPlayer video = lua.GetComponent<VideoPlayer>();
        Assert.Equal(inLevel, video.url);
        Assert.Same(lua.GetComponent<MeshRenderer>(), video.targetMaterialRenderer);
        Assert.Same(lua.m_AudioSource, video.GetTargetAudioSource(0));
        // The script never sets distances, so the 5 and 15 come from loadVideo. Looping reads true
        // by default after the load.
        Assert.Equal("true true 5 15", lua.CheckVariable("table.concat({tostring(obj.videoPlaying()), tostring(obj.videoLooping()), obj.audioMinDist(), obj.audioMaxDist()}, ' ')"));

        lua.RunFunction("obj.loopVideo(false) obj.stopVideo()");
        Assert.Equal("false false", lua.CheckVariable("tostring(obj.videoPlaying()) .. ' ' .. tostring(obj.videoLooping())"));
    }

    [Fact]
    public void MissingVideoStaysUnpreparedAndVideoCallsWithoutAPlayerLog()
    {
        // With no file in either folder, the player exists but its URL stays empty even after
        // three frames.
        RunLUA lua = Obj("obj.loadVideo('none.mp4')");
        EngineLoop.RunFrames(3);
        Assert.Equal("", lua.m_Video.url);
        // This object has no VideoPlayer, so playVideo only logs and videoPlaying answers false.
        RunLUA bare = Obj("obj.playVideo() r = obj.videoPlaying()");
        Assert.Equal("false", Run(bare));
        Assert.Contains("[self] No video player attached!", Log);
    }

    [Fact]
    public void ScriptDrivesAnimatorParametersAndChecksItsState()
    {
        // getAnimBool on a parameter never set ('shut') reads false, and enableAnimator(false) is
        // read back through getAnimEnabled.
        RunLUA lua = Obj("obj.setAnimBool('open', true) obj.setAnimNum('speed', 2.5) obj.enableAnimator(false)"
            + " r = table.concat({tostring(obj.getAnimBool('open')), tostring(obj.getAnimBool('shut')), obj.getAnimNum('speed'), tostring(obj.getAnimEnabled())}, ' ')", typeof(Animator));
        Assert.Equal("true false 2.5 false", Run(lua));
        Assert.True(lua.GetComponent<Animator>().GetBool("open"));

        // The state is changed on the Animator directly, and checkAnimName compares against that
        // current state: 'Idle' matches and 'Walk' does not.
        lua.GetComponent<Animator>().Play("Idle");
        Assert.Equal("true false", lua.CheckVariable("tostring(obj.checkAnimName('Idle')) .. ' ' .. tostring(obj.checkAnimName('Walk'))"));
    }

    [Fact]
    public void AnimatorCallsWithoutAnAnimatorLogAndReturnMinusOne()
    {
        // With no Animator, setAnimBool only logs, getAnimNum returns -1 and checkAnimName returns
        // false.
        RunLUA lua = Obj("obj.setAnimBool('open', true) r = obj.getAnimNum('speed') .. ' ' .. tostring(obj.checkAnimName('Idle'))");
        Assert.Equal("-1 false", Run(lua));
        Assert.Contains("[self] No animator attached!", Log);
    }
}
