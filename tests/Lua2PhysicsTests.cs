/*
 * Tests the script calls for colliders, raycasts, overlap spheres, sphere and box tests, component
 * checks, camera visibility, trigger detectors and rigidbodies. Box places colliders along the
 * axes, and each test compares a space-joined Lua result string. Raycast and OverlapSphere add
 * each hit object to the script's storedObjs list and return its index there, so a later query
 * that hits an already stored object returns that same index. Calls made without a body or with
 * blank arguments are expected to log and return markers such as -1 or an empty string.
 */
using UnityEngine;
using Xunit;

public class Lua2PhysicsTests : Lua2ABase
{
    [Fact]
    public void ScriptSwitchesItsColliderAndCastsRaysInAllFourForms()
    {
        // The wall sits at z=10, the water box on layer 4 at z=5 and the trigger mist at z=3.
        // Their near faces are at 9.5, 4.5 and 2.5, which are the hit points expected below.
        Box("wall", new Vector3(0, 0, 10));
        Box("water", new Vector3(0, 0, 5)).gameObject.layer = 4;
        Box("mist", new Vector3(0, 0, 3)).isTrigger = true;
        RunLUA lua = Obj("obj.enableCollider(false) a = obj.getColliderEnabled() obj.enableCollider(true) obj.collideTrigger(true)"
            + " r = table.concat({tostring(a), tostring(obj.getColliderEnabled()), tostring(obj.isTrigger()),"
            + " obj.Raycast('0,0,0', '0,0,1', 20, 'Default', false, 'p1'), obj.Raycast('0,0,0', '0,0,1', 'Water', false),"
            + " obj.Raycast('0,0,0', '0,0,1', true, 'p3'), obj.Raycast('0,0,0', '0,0,1', 'p4'), obj.Raycast('0,0,0', '0,0,1', 3, 'Default')}, ' ')"
            + " r = r .. ' ' .. obj.getDictString('p1') .. ' ' .. obj.getDictString('p3') .. ' ' .. obj.getDictString('p4') .. ' ' .. obj.getStoredName(0) .. obj.getStoredName(1) .. obj.getStoredName(2)",
            typeof(BoxCollider));
        // Tracing the rays: 'Default' without triggers hits the wall (index 0). 'Water' hits the
        // water (index 1). Including triggers hits the mist (index 2). The short form hits the
        // water again (index 1). A length of 3 on 'Default' reaches nothing (-1). The named
        // dictionary entries hold the hit points.
        Assert.Equal("false true true 0 1 2 1 -1 0,0,9.5 0,0,2.5 0,0,4.5 wallwatermist", Run(lua));
        Assert.True(lua.GetComponent<BoxCollider>().isTrigger);
        // The water was hit twice but is stored once, and the list keeps first-hit order.
        Assert.Equal(new[] { GameObject.Find("wall"), GameObject.Find("water"), GameObject.Find("mist") }, lua.storedObjs);
    }

    [Fact]
    public void BlankRayAndEmptyOverlapAreRefusedWithALogLine()
    {
        // The box is created after Obj but before Run. An empty start gives -1, while both an
        // empty layer string and a zero radius give an empty overlap result, hence "-1[]".
        RunLUA lua = Obj("r = obj.Raycast('', '0,0,1') .. '[' .. obj.OverlapSphere('0,0,0', 5, '') .. obj.OverlapSphere('0,0,0', 0, 'Default') .. ']'");
        Box("near", Vector3.zero);
        Assert.Equal("-1[]", Run(lua));
        Assert.Contains("[self] Raycast error: start, and direction cannot be blank", Log);
        Assert.Contains("[self] OverlapSphere error pos, layers, and radius cannot be empty", Log);
    }

    [Fact]
    public void OverlapSphereSharesIndexesWithRaysAndSkipsTriggersUnlessAsked()
    {
        Box("a", new Vector3(0, 0, 4));
        Box("b", new Vector3(3, 0, 0)).isTrigger = true;
        Box("c", new Vector3(0, 0, -8));
        RunLUA lua = Obj("r = obj.Raycast('0,0,-2', '0,0,1') .. ' ' .. obj.OverlapSphere('0,0,0', 4, 'Default') .. ' ' .. obj.OverlapSphere('0,0,0', 4, 'Default', true)");
        // The ray from z=-2 stores box a at index 0. The radius-4 overlap then finds only a ("0"),
        // because b is a trigger and c at z=-8 is out of reach. With triggers included it adds b
        // as a new index: "0, 1".
        Assert.Equal("0 0 0, 1", Run(lua));
    }

    [Theory]
    [InlineData("obj.checkSphereTouch('0,0,0', 4, '3,4,0', 6)", "0")]
    [InlineData("obj.checkSphereTouch('0,0,0', 4, '3,4,0', 8)", "1")]
    [InlineData("obj.checkSphereTouch('0,0,0', 4, '3,4,0', 2)", "-1")]
    [InlineData("obj.checkSphereTouch('5', 1, '0,0,0', 1)", "1")]
    [InlineData("obj.inBox('12,1,-3', '10,0,0', 4, 6, 2)", "true")]
    [InlineData("obj.inBox('9,1.5,0', '10,0,0', 4, 6, 2)", "false")]
    [InlineData("obj.inBox('9,0,3.5', '10,0,0', 4, 6, 2)", "false")]
    public void SphereTouchAndBoxUseHalfSizesWithExactEdges(string call, string expected)
    {
        Assert.Equal(expected, Run(Obj("r = " + call)));
    }

    [Fact]
    public void HaveComponentByNumberAndByName()
    {
        // The object has a BoxCollider, a Rigidbody and a MeshRenderer. Both the number form and
        // the name form are checked, and 'light', the unknown 'spaceship' and the number 11 all
        // give false.
        RunLUA lua = Obj("r = table.concat({tostring(obj.haveComponent(4)), tostring(obj.haveComponent('Solid')), tostring(obj.haveComponent('rb')),"
            + " tostring(obj.haveComponent('lightmesh')), tostring(obj.haveComponent('light')), tostring(obj.haveComponent('spaceship')), tostring(obj.haveComponent(11))}, ' ')",
            typeof(BoxCollider), typeof(Rigidbody), typeof(MeshRenderer));
        Assert.Equal("true true true true false false false", Run(lua));
    }

    [Fact]
    public void IsOnCameraFollowsTheCameraView()
    {
        // The camera at z=-10 sees the meshed object. Turned 180 degrees it does not, and an
        // object without a renderer always answers false.
        Camera cam = MainCamera(new Vector3(0, 0, -10));
        RunLUA lua = Obj("r = obj.isOnCamera()", typeof(MeshRenderer));
        Assert.Equal("true", Run(lua));
        cam.transform.rotation = Quaternion.Euler(0, 180, 0);
        Assert.Equal("false", Get(lua, "obj.isOnCamera()"));
        Assert.Equal("false", Run(Obj("r = obj.isOnCamera()")));
    }

    [Fact]
    public void SimpleDetectorTurnsTheMeshIntoATaggedTrigger()
    {
        // With a MeshFilter present, the detector becomes a trigger MeshCollider on a kinematic
        // Rigidbody, tagged with the given name.
        RunLUA lua = Obj("obj.makeSimpleDetector('Finish') function onTriggerEnter(name) r = name end", typeof(MeshFilter), typeof(MeshRenderer));
        EngineLoop.RunFrames(1);
        Assert.True(lua.GetComponent<Rigidbody>().isKinematic);
        Assert.True(lua.GetComponent<MeshCollider>().isTrigger);
        Assert.Equal("Finish", lua.tag);
        // The ball needs its own Rigidbody (gravity off so it stays put) for the trigger to fire;
        // onTriggerEnter then stores its name in r.
        var ball = new GameObject("ball").AddComponent<SphereCollider>();
        ball.gameObject.AddComponent<Rigidbody>().useGravity = false;
        EngineLoop.RunFrames(1);
        Assert.Equal("ball", Get(lua, "r"));

        // Without a mesh or a tag argument, the detector falls back to a trigger BoxCollider and
        // the tag stays "Untagged".
        RunLUA plain = Obj("obj.makeSimpleDetector()");
        EngineLoop.RunFrames(1);
        Assert.True(plain.GetComponent<BoxCollider>().isTrigger);
        Assert.Equal("Untagged", plain.tag);
    }

    [Fact]
    public void CollidersAreAddedShapedAndRemoved()
    {
        RunLUA lua = Obj("obj.boxCollider(true, 0, 1, 0, true, 2, 3, 4)");
        EngineLoop.RunFrames(1);
        BoxCollider box = lua.GetComponent<BoxCollider>();
        // The test expects the three numbers after the first flag to become the centre and the
        // three after the second flag to become the size.
        Assert.Equal((new Vector3(0, 1, 0), new Vector3(2, 3, 4)), (box.center, box.size));
        lua.RunFunction("obj.removeCollider()");
        EngineLoop.RunFrames(1);
        Assert.Null(lua.GetComponent<Collider>());
        // A second remove finds nothing and logs. addCollider needs a mesh renderer, so it only
        // logs and the object is left without a collider.
        lua.RunFunction("obj.removeCollider() obj.addCollider()");
        Assert.Contains("[self] No collider to remove!", Log);
        Assert.Contains("[self] No mesh renderer attached!", Log);
        Assert.Null(lua.GetComponent<Collider>());

        // On a meshed object, addCollider adds a MeshCollider, and the later boxCollider call does
        // not add a BoxCollider next to it.
        RunLUA meshy = Obj("obj.addCollider() obj.boxCollider(true, 5, 5, 5)", typeof(MeshRenderer));
        EngineLoop.RunFrames(1);
        Assert.NotNull(meshy.GetComponent<MeshCollider>());
        Assert.Null(meshy.GetComponent<BoxCollider>());
    }

    [Fact]
    public void ScriptAddsARigidbodyAndDrivesIt()
    {
        // Setup happens only on the first run; any later run takes the else branch and reports the
        // body's settings.
        RunLUA lua = Obj("if obj.firstRun() then obj.addRigidbody() obj.setMass(2) obj.setDrag(0.5) obj.setAngularDrag(0.25) obj.useGravity(false)"
            + " obj.setVelocity('1,0,0') obj.addForce('0,0,100', true) obj.addTorque('0,4,0') obj.rotationConstraints(true, false, true)"
            + " else r = table.concat({obj.getMass(), obj.getDrag(), obj.getAngularDrag(), tostring(obj.isGravity()), tostring(obj.isKinematic())}, ' ') end");
        lua.transform.rotation = Quaternion.Euler(0, 90, 0);
        EngineLoop.RunFrames(2);
        Rigidbody rb = lua.GetComponent<Rigidbody>();
        // The relative force pushes along the turned body's local z (world x); the torque is about world y.
        Assert.True(rb.velocity.x > 1 && Mathf.Abs(rb.velocity.z) < 1e-3f && rb.angularVelocity.y > 0, rb.velocity + " " + rb.angularVelocity);
        Assert.Equal(RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ, rb.constraints);
        // RunScript is set again so that Run executes the script once more, this time through the
        // read-back branch.
        lua.RunScript = true;
        Assert.Equal("2 0.5 0.25 false false", Run(lua));

        // Two numbers fill x and y of the velocity, so it reads back as 0,3,0.
        lua.RunFunction("obj.setVelocity(0, 3) obj.rbKinematic(true)");
        Assert.Equal("0,3,0 true", lua.CheckVariable("obj.getVelocity() .. ' ' .. tostring(obj.isKinematic())"));
    }

    [Fact]
    public void GravityDirectionIsWorldWideAndNeedsThreeParts()
    {
        // The two-part call is ignored, so the three-part value stays. The check on
        // Physics.gravity shows the setting is global rather than held per object.
        RunLUA lua = Obj("obj.setGravityDir('0,0,-2') obj.setGravityDir('5,5') r = obj.gravityDir()");
        Assert.Equal("0,0,-2", Run(lua));
        Assert.Equal(new Vector3(0, 0, -2), Physics.gravity);
    }

    [Fact]
    public void RigidbodyCallsWithoutABodyLogAndReturnMarkers()
    {
        // Without a body, the setters only log; mass and both drags read -1, velocity is empty and
        // gravity reads false.
        RunLUA lua = Obj("obj.setVelocity('1,1,1') obj.addForce('1,1,1') r = table.concat({obj.getMass(), obj.getDrag(), obj.getAngularDrag(), '[' .. obj.getVelocity() .. ']', tostring(obj.isGravity())}, ' ')");
        Assert.Equal("-1 -1 -1 [] false", Run(lua));
        Assert.Contains("[self] Rigidbody is not attached", Log);
    }
}
