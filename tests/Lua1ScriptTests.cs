/*
 * Checks how one script's data and code reach other scripts through per-object dictionaries,
 * direct control of another object's RunLUA, global variables, named global scripts and global
 * groups. Objects made with false as Lua's last argument, or through Other, hold back their
 * script. Once RunScript is set, a frame or Run executes it, which fixes the order in which
 * scripts write and read.
 */
using UnityEngine;
using Xunit;

// notes/lua.md §2 groups 6-9 (lua1 jobs 6-9): local data, controlling other scripts, global variables, global scripts and groups.
public class Lua1ScriptTests : Lua1Base
{
    // A second scripted object with a known UID, whose script waits until it is run.
    static RunLUA Other(string name, int uid, string script = "")
    {
        RunLUA lua = Lua(name, script, false);
        // The scripted object already carries an ObjUID, so its UID is overwritten rather than a
        // component added.
        lua.GetComponent<ObjUID>().myUID = uid;
        return lua;
    }

    // ---- 6. local data ----

    [Fact]
    public void DictionariesKeepStringsNumbersAndBools()
    {
        // Setting hp twice keeps the later 7. Missing keys read as -1, an empty string and false,
        // and only the number lookup is checked for a log line.
        RunLUA lua = Lua("self", @"obj.setDictString('name', 'Ann') obj.setDictNumber('hp', 5) obj.setDictBool('open', true) obj.setDictNumber('hp', 7)
            r = obj.getDictString('name') .. ',' .. obj.getDictNumber('hp') .. ',' .. tostring(obj.getDictBool('open')) .. ',' .. obj.getDictNumber('none')
              .. ',' .. obj.getDictString('none') .. ',' .. tostring(obj.getDictBool('none'))");
        Assert.Equal("Ann,7,true,-1,,false", Run(lua));
        Assert.Equal(7f, lua.storedNumbers["hp"]);
        Assert.Contains("[self] Number key 'none' does not exist!", Log);
        lua.RunFunction("obj.clearDictStrings() obj.clearDictNumbers() obj.clearDictBools() r = obj.getDictString('name') .. obj.getDictNumber('hp') .. tostring(obj.getDictBool('open'))");
        Assert.Equal("-1false", Get(lua, "r"));
        Assert.Equal(0, lua.storedStrings.Count + lua.storedNumbers.Count + lua.storedBools.Count);
    }

    [Fact]
    public void DataPassesToAndIsTakenFromAnotherObjectsScript()
    {
        RunLUA chest = Other("Chest", 2, "obj.setDictNumber('gold', 30) obj.setDictString('lock', 'brass')");
        chest.RunScript = true;
        RunLUA lua = Lua("self", @"obj.setDictString('key', 'red') obj.setTimer('t', 5) obj.setAction('act', 'Player', 'x = 1')
            c = obj.findUIDInScene(2) obj.passToScript(c)", false);
        // The chest's own script runs a frame before the sender's, so its gold 30 exists before
        // the data arrives.
        EngineLoop.RunFrames(1);
        lua.RunScript = true;
        EngineLoop.RunFrames(1);
        // Loading replaces the chest's data with what was passed: key is red, gold is gone (-1),
        // and count 1 is the sender's registry, which held only the chest. The timer and action
        // travel too.
        chest.RunFunction("obj.loadFromScript() r = obj.getDictString('key') .. obj.getDictNumber('gold') .. obj.count()");
        Assert.Equal("red-11", Get(chest, "r"));
        Assert.True(chest.storedTimers.ContainsKey("t") && chest.tagScripts.ContainsKey("act"));
        chest.RunFunction("obj.setDictNumber('gold', 30) obj.saveToScript()");
        lua.RunFunction("obj.getFromScript(c) r = obj.getDictNumber('gold') .. obj.getDictString('key') obj.setDictNumber('gold', 5)");
        Assert.Equal("30red", Get(lua, "r"));
        Assert.Equal(5f, lua.storedNumbers["gold"]);
    }

    [Fact]
    public void AReceiverWritesTheKeysItWasPassed()
    {
        RunLUA chest = Other("Chest", 2);
        Run(Lua("self", "obj.setDictString('lock', 'brass') obj.setDictNumber('gold', 30) obj.setDictBool('open', true) obj.passToScript(obj.findUIDInScene(2))"));
        // After receiving, the chest's own setters overwrite each passed key.
        Rerun(chest, "obj.setDictString('lock', 'iron') obj.setDictNumber('gold', 5) obj.setDictBool('open', false) r = obj.getDictNumber('gold')");
        Assert.Equal("5", Get(chest, "r"));
        Assert.Equal(("iron", 5f, false), (chest.storedStrings["lock"], chest.storedNumbers["gold"], chest.storedBools["open"]));
    }

    // ---- 7. controlling other scripts ----

    [Fact]
    public void ScriptReplacesRunsAndQueriesAnotherObjectsScript()
    {
        RunLUA door = Other("Door", 2, "hits = 99");
        var crate = new GameObject("Crate");
        crate.AddComponent<ObjUID>().myUID = 3;
        // replaceLua changes the waiting Door's script text, so runLua counts hits from nil to 1
        // and 99 is never assigned. On the crate, which has no RunLUA, replaceLua adds one that
        // runs x = 5.
        RunLUA lua = Lua("self", @"d = obj.findUIDInScene(2) obj.replaceLua(d, 'hits = (hits or 0) + 1') obj.runLua(d)
            c = obj.findUIDInScene(3) obj.replaceLua(c, 'x = 5') mine = 4");
        Run(lua, 2);
        Assert.Equal("hits = (hits or 0) + 1", door.script);
        lua.RunFunction("a = obj.checkLuaVar('hits', d) obj.runLuaFunction('hits = hits + 10', d) obj.runLua(c) r = a .. ',' .. obj.checkLuaVar('hits', d) .. ',' .. obj.checkLuaVar('mine')");
        EngineLoop.RunFrames(1);
        Assert.Equal("1,11,4", Get(lua, "r"));
        Assert.Equal("5", Get(crate.GetComponent<RunLUA>(), "x"));
        // Without an index, runLuaFunction and checkLuaVar act on the caller's own state; the
        // missing index 9 reads as an empty string.
        lua.RunFunction("obj.runLuaFunction('mine = 6') obj.runLua(9) r = obj.checkLuaVar('mine') .. obj.checkLuaVar('x', 9)");
        Assert.Equal("6", Get(lua, "r"));
        Assert.Contains("[self] No object found at index: 9", Log);
    }

    [Fact]
    public void IntervalsStartAndStopOnAnotherObject()
    {
        RunLUA beacon = Other("Beacon", 2, "n = (n or 0) + 1");
        RunLUA lua = Lua("self", "b = obj.findUIDInScene(2) obj.runInterval(b, 0.09)");
        EngineLoop.RunFrames(25);
        Assert.Equal((0.09f, true), (beacon.RunInterval, beacon.RunEveryInterval));
        Assert.Equal("4", Get(beacon, "n"));
        lua.RunFunction("obj.stopInterval(b)");
        EngineLoop.RunFrames(25);
        Assert.Equal("4", Get(beacon, "n"));
        // false turns off the repeat flag on the beacon, and -1 sets the interval on the caller
        // itself.
        lua.RunFunction("obj.runInterval(b, 0.1, false) obj.runInterval(-1, 2)");
        Assert.False(beacon.RunEveryInterval);
        Assert.Equal((2f, true), (lua.RunInterval, lua.RunEveryInterval));
    }

    // ---- 8. global variables ----

    [Fact]
    public void GlobalsSetByOneScriptAreSeenByAnother()
    {
        Lua("setter", "obj.setGlobalInt('lives', 3) obj.setGlobalFloat('speed', 1.5) obj.setGlobalStr('name', 'Ann') obj.setGlobalBool('won', true)");
        RunLUA reader = Lua("reader", "r = obj.globalInt('lives') .. ',' .. obj.globalFloat('speed') .. ',' .. obj.globalStr('name') .. ',' .. tostring(obj.globalBool('won'))", false);
        EngineLoop.RunFrames(1);
        reader.RunScript = true;
        Assert.Equal("3,1.5,Ann,true", Run(reader));
        reader.RunFunction("obj.deleteGlobalInt('lives') obj.deleteGlobalStr('name') r = obj.globalInt('lives') .. ',' .. obj.globalStr('name') .. ',' .. obj.globalFloat('speed')");
        // Deleted globals read as 0 and an empty string, and the float is untouched.
        Assert.Equal("0,,1.5", Get(reader, "r"));
        reader.RunFunction("obj.deleteGlobalFloat('speed') obj.setGlobalInt('x', 1) obj.clearGlobals() r = obj.globalInt('x') .. obj.globalFloat('speed') .. tostring(obj.globalBool('won'))");
        // clearGlobals empties every kind: ints and floats read 0 and the bool false.
        Assert.Equal("00false", Get(reader, "r"));
    }

    // ---- 9. global scripts and groups ----

    [Fact]
    public void GlobalScriptsRunInTheCallersState()
    {
        // The second add under the same name without true does not replace the first, so greet
        // still reads the stored name.
        Lua("author", "obj.addGlobalScript('greet', 'hello = obj.getStoredName()') obj.addGlobalScript('greet', 'hello = 1')");
        RunLUA guest = Lua("guest", "obj.runGlobalScript('greet')", false);
        EngineLoop.RunFrames(1);
        guest.RunScript = true;
        Run(guest);
        // The global script runs in the guest's state, so getStoredName gives guest and hello is
        // set there.
        Assert.Equal("guest", Get(guest, "hello"));
        // true replaces greet, giving 2; after deleteGlobalScript, running greet changes nothing
        // and hello stays 3.
        guest.RunFunction("obj.addGlobalScript('greet', 'hello = 2', true) obj.runGlobalScript('greet') a = hello obj.deleteGlobalScript('greet') hello = 3 obj.runGlobalScript('greet')");
        Assert.Equal("2,3", Get(guest, "a") + "," + Get(guest, "hello"));
    }

    [Fact]
    public void GroupsAreJoinedListedAndCommanded()
    {
        RunLUA a = Lua("A", "obj.addToGlobalGroup('enemies') obj.addToGlobalGroup('boss')");
        RunLUA b = Lua("B", "obj.addToGlobalGroup('enemies')");
        RunLUA lua = Lua("self", "", false);
        EngineLoop.RunFrames(1);
        // Each member runs the code in its own state, so hit is its own name and the non-member
        // keeps nil. The two-part vector in the last move is ignored, leaving B at (1,2,3).
        lua.RunFunction(@"obj.runLuaOnGlobalGroup('enemies', 'hit = obj.getStoredName()') obj.moveGlobalGroup('enemies', '1,2,3')
            obj.rotateGlobalGroup('enemies', '0,90,0') obj.scaleGlobalGroup('enemies', '2,3,4') obj.moveGlobalGroup('enemies', '5,5')");
        Assert.Equal(("A", "B", "nil"), (Get(a, "hit"), Get(b, "hit"), Get(lua, "hit")));
        Assert.Equal((new Vector3(1, 2, 3), new Vector3(2, 3, 4)), (b.transform.position, b.transform.localScale));
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0), b.transform.rotation) < 0.01f);
        Assert.Equal(("ALL,enemies,boss", "ALL"), (a.CheckVariable("obj.getGlobalGroups()"), lua.CheckVariable("obj.getGlobalGroups()")));
        a.RunFunction("obj.removeFromGlobalGroup('boss')");
        // Disabling and re-enabling B leaves it only in ALL, so destroyGlobalGroup later destroys
        // A alone.
        b.gameObject.SetActive(false);
        b.gameObject.SetActive(true);
        Assert.Equal(("ALL,enemies", "ALL"), (a.CheckVariable("obj.getGlobalGroups()"), b.CheckVariable("obj.getGlobalGroups()")));
        lua.RunFunction("obj.destroyGlobalGroup('enemies')");
        EngineLoop.RunFrames(1);
        Assert.True(a == null && b != null && lua != null);
    }
}
