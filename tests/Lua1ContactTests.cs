using System;
using UnityEngine;
using Xunit;

// notes/lua.md §2 group 12 (lua1 jobs 11-12): tag actions and the trigger and collision contact lists.
public class Lua1ContactTests : Lua1Base
{
    // A scripted object with a box collider at the origin.
    static RunLUA Pad(string name, string script, bool trigger)
    {
        // The box sits at the origin. A trigger pad reports enters and exits, and a solid one
        // reports collisions.
        RunLUA lua = Add<BoxCollider>(name).gameObject.AddComponent<RunLUA>();
        lua.GetComponent<BoxCollider>().isTrigger = trigger;
        lua.script = script;
        lua.RunScript = true;
        return lua;
    }

    // A moving body with a box collider, parked away from the pads.
    static GameObject Body(string name, string tag, bool kinematic, Transform parent = null)
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.parent = parent;
        // Parked at x = 10 so nothing touches on the first frame. The tests then move bodies in,
        // so enter events fire.
        go.transform.position = new Vector3(10, 0, 0);
        go.AddComponent<BoxCollider>();
        Rigidbody rb = go.AddComponent<Rigidbody>();
        rb.isKinematic = kinematic;
        // Without gravity, the non-kinematic bodies stay where they are placed.
        rb.useGravity = false;
        return go;
    }

    // ---- 11. tag actions ----

    [Fact]
    public void ActionScriptRunsWhenATaggedObjectEntersOrCollides()
    {
        // heal runs on the pad itself and mark runs on the entering object. bump only fires on a
        // collision, so the trigger pad never sets bumped.
        RunLUA pad = Pad("Pad", @"obj.setAction('heal', 'Respawn,Player', 'healed = (healed or 0) + 1', true, true)
            obj.setAction('mark', 'Player', 'marked = obj.getStoredName()', false, true) obj.setAction('bump', 'Player', 'bumped = 1')", true);
        RunLUA wall = Pad("Wall", "obj.setAction('bump', 'Player', 'bumped = 1')", false);
        wall.transform.position = new Vector3(0, 0, 20);
        GameObject hero = Body("Hero", "Player", true), ghost = Body("Ghost", "Finish", true), ball = Body("Ball", "Player", false);
        EngineLoop.RunFrames(1);
        // Hero and Ghost enter the pad in the same frame. Only Hero's Player tag matches, so
        // healed ends at 1.
        hero.transform.position = ghost.transform.position = Vector3.zero;
        // The unit boxes at z = 20 and z = 20.5 overlap by 0.5, so Ball collides with the wall.
        ball.transform.position = new Vector3(0, 0, 20.5f);
        EngineLoop.RunFrames(1);
        Assert.Equal(("1", "nil", "1"), (Get(pad, "healed"), Get(pad, "bumped"), Get(wall, "bumped")));
        Assert.Equal("Hero", Get(hero.GetComponent<RunLUA>(), "marked"));
        // Finish matches no action, so no RunLUA is added to Ghost.
        Assert.Null(ghost.GetComponent<RunLUA>());
    }

    [Fact]
    public void ActionsAreEditedListedAndDeleted()
    {
        // Adding Finish twice keeps one copy, and removing Player twice is harmless. The second
        // deleteAction logs "No action found". After deletion, the queries answer false, false and
        // an empty script.
        RunLUA lua = Lua("self", @"obj.setAction('a', 'Player', 'x = 1') obj.addActionTag('a', 'Finish') obj.addActionTag('a', 'Finish')
            obj.removeActionTag('a', 'Player') obj.removeActionTag('a', 'Player') obj.setActionOnTrigger('a', true) obj.setActionAffectSelf('a', false)
            obj.setActionScript('a', 'y = 2') r = obj.listActions() .. tostring(obj.actionOnTrigger('a')) .. tostring(obj.actionAffectSelf('a')) .. obj.actionScript('a')
            obj.deleteAction('a') obj.deleteAction('a') s = obj.listActions() .. tostring(obj.actionOnTrigger('a')) .. tostring(obj.actionAffectSelf('a')) .. obj.actionScript('a')");
        Assert.Equal("name: a; tags: Finish; isTrigger: True" + Environment.NewLine + "truefalsey = 2", Run(lua));
        Assert.Equal("falsefalse", Get(lua, "s"));
        Assert.Contains("[self] No action found by: a", Log);
    }

    // ---- 12. contacts ----

    [Fact]
    public void TriggerHooksAndListFollowObjectsInAndOut()
    {
        // The hooks receive name, tag, UID and instance id. The exit hook logs only the name and
        // UID.
        RunLUA pad = Pad("Pad", @"function onTriggerEnter(n, t, u, id) log = (log or '') .. 'in:' .. n .. ',' .. t .. ',' .. u .. ',' .. id .. ';' end
            function onTriggerExit(n, t, u, id) log = (log or '') .. 'out:' .. n .. ',' .. u .. ';' end", true);
        var cart = new GameObject("Cart");
        // Wheel has no ObjUID of its own yet reports 5, its parent's UID. Hero reports -1.
        cart.AddComponent<ObjUID>().myUID = 5;
        GameObject wheel = Body("Wheel", "Player", true, cart.transform), hero = Body("Hero", "Untagged", true);
        EngineLoop.RunFrames(1);
        wheel.transform.position = Vector3.zero;
        EngineLoop.RunFrames(1);
        hero.transform.position = Vector3.zero;
        EngineLoop.RunFrames(1);
        // The list is in entry order, and lastTriggerObj is the index of the latest entry.
        Assert.Equal("Wheel,Hero", pad.CheckVariable("obj.listTriggers()"));
        Assert.Equal(1, pad.lastTriggerObj);
        wheel.transform.position = new Vector3(10, 0, 0);
        EngineLoop.RunFrames(1);
        Assert.Equal($"in:Wheel,Player,5,{wheel.GetInstanceID()};in:Hero,Untagged,-1,{hero.GetInstanceID()};out:Wheel,5;", Get(pad, "log"));
        // After Wheel leaves, Hero is the only entry, but lastTriggerObj reads -1.
        Assert.Equal(("Hero", -1), (pad.CheckVariable("obj.listTriggers()"), pad.lastTriggerObj));
        pad.RunFunction("obj.clearTriggers()");
        Assert.Empty(pad.triggerObjects);
    }

    [Fact]
    public void CollisionHooksAndListFollowBodiesThatTouch()
    {
        RunLUA wall = Pad("Wall", @"function onCollisionEnter(n, t, u, id) log = (log or '') .. 'hit:' .. n .. ',' .. t .. ',' .. u .. ',' .. id .. ';' end
            function onCollisionExit(n, t, u, id) log = (log or '') .. 'off:' .. n .. ';' end", false);
        // The wall is solid, so the bodies are non-kinematic to produce collisions.
        GameObject ball = Body("Ball", "Respawn", false), rock = Body("Rock", "Untagged", false);
        EngineLoop.RunFrames(1);
        // Half-widths of 0.5 each: at x = 0.5 the ball overlaps the wall centred at the origin.
        ball.transform.position = new Vector3(0.5f, 0, 0);
        EngineLoop.RunFrames(1);
        rock.transform.position = new Vector3(-0.5f, 0, 0);
        // Two frames let the rock's contact register.
        EngineLoop.RunFrames(2);
        Assert.Equal("Ball,Rock", wall.CheckVariable("obj.listCollisions()"));
        // Moving the ball well clear ends its contact, so the exit hook's entry is the last in the
        // log.
        ball.transform.position = new Vector3(10, 5, 0);
        EngineLoop.RunFrames(1);
        Assert.Equal("Rock", wall.CheckVariable("obj.listCollisions()"));
        Assert.Contains($"hit:Ball,Respawn,-1,{ball.GetInstanceID()};", Get(wall, "log"));
        Assert.EndsWith("off:Ball;", Get(wall, "log"));
        wall.RunFunction("obj.clearColliders()");
        Assert.Equal("", wall.CheckVariable("obj.listCollisions()"));
    }
}
