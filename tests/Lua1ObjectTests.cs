/*
 * Drives the obj table of RunLUA scripts through the stored-object registry, identity, transforms,
 * state snapshots and object creation. Each test builds a small scene with Obj or Lua, runs the
 * script, then checks the text the script leaves in r and the scene objects it changed. Scripts
 * mostly address objects by registry index, with -1 meaning the script's own object. A failed
 * lookup is expected to answer -1 or an empty string and to write a line to Log.
 */
using UnityEngine;
using Xunit;

// notes/lua.md §2 groups 1-5: the stored-object registry, identity, transforms, snapshots, creating objects.
public class Lua1ObjectTests : Lua1Base
{
    /// <summary>
    /// uid defaults to -2, so only a uid of -1 or more adds an ObjUID; a null tag keeps the default
    /// tag and a null parent leaves the object at the scene root.
    /// </summary>
    static GameObject Obj(string name, int uid = -2, string tag = null, Transform parent = null)
    {
        var go = new GameObject(name);
        if (uid > -2) go.AddComponent<ObjUID>().myUID = uid;
        if (tag != null) go.tag = tag;
        if (parent != null) go.transform.parent = parent;
        return go;
    }

    // ---- 1. stored-object registry ----

    [Fact]
    public void ScriptStoresAndFindsObjectsByRelationNameTagAndUID()
    {
        var root = Obj("Base");
        // A call that meets an object already in the registry answers its existing index rather
        // than adding it again. Door, Base, Handle and Key take 0 to 3, and UID 7, the partial
        // name 'Hand', the tag and storedIndexOf then come back as 2 or 3. With false, 'Hand' no
        // longer matches and gives -1.
        RunLUA door = Lua("Door", @"r = table.concat({obj.storeSelf(), obj.storeParent(), obj.findChild('Handle'), obj.tryStore('Finish'),
            obj.findUIDInScene(7), obj.findWithName('Hand'), obj.findWithName('Hand', false), obj.findWithTag('Finish'),
            obj.storedIndexOf(7), obj.count(), obj.self()}, ',') .. '|' .. obj.list(true)");
        // The hierarchy is built after Lua but before Run, and the script still sees it, so the
        // body is only evaluated at Run.
        door.transform.parent = root.transform;
        Obj("Handle", parent: door.transform);
        Obj("Key", 7, "Finish");
        Assert.Equal("0,1,2,3,3,2,-1,3,3,4,0|0: Door, 1: Base, 2: Handle, 3: Key", Run(door));
    }

    [Fact]
    public void StoringTheParentAgainGivesItsExistingIndex()
    {
        // With the script's own object unstored, the parent takes index 0 and a second store
        // returns that same index, so count stays 1.
        RunLUA door = Lua("Door", "r = obj.storeParent() .. ',' .. obj.storeParent() .. ',' .. obj.count()");
        door.transform.parent = Obj("Base").transform;
        Assert.Equal("0,0,1", Run(door));
    }

    [Fact]
    public void StoreAndFindCallsAnswerMinusOneWhenNothingMatches()
    {
        Obj("Asleep", 5).SetActive(false);
        Obj("Crate", 9, "Respawn");
        // Nothing is stored at first, so the first three calls give -1. A second argument of 4
        // makes tryStore miss the Crate, while 9, its UID, stores it at 0. The inactive Asleep is
        // skipped until false is passed, which stores it at 1, so the last entry is -1 plus a
        // count of 2.
        Assert.Equal("-1,-1,-1,-1,-1,-1,0,-1,1,1", Run(@"r = table.concat({obj.storeSelf(3), obj.self(), obj.storeParent(), obj.findChild('None'),
            obj.tryStore(''), obj.tryStore('Respawn', 4), obj.tryStore('Respawn', 9), obj.findUIDInScene(5), obj.findUIDInScene(5, false),
            obj.findUIDInScene(-1) + obj.count()}, ',')"));
        Assert.Contains("[self] No child object 'None' found at index: -1", Log);
        Assert.Contains("[self] Tag cannot be empty!", Log);
    }

    [Fact]
    public void DeleteDestroyClearAndDestroyedObjectsLeaveTheRegistry()
    {
        // A to D carry UIDs 1 to 4 and take indices 0 to 3. deleteStored(0) only drops A from the
        // registry, so B shifts to 0, and destroyStored(0) both destroys and drops it, leaving C,
        // D.
        GameObject a = Obj("A", 1), b = Obj("B", 2), c = Obj("C", 3), d = Obj("D", 4);
        RunLUA lua = Lua("self", @"for i = 1, 4 do obj.findUIDInScene(i) end
            obj.deleteStored(0) obj.destroyStored(0) r = obj.list()");
        Assert.Equal("C, D", Run(lua));
        Assert.True(a != null && b == null);
        Object.Destroy(c);
        EngineLoop.RunFrames(2);
        Assert.Same(d, Assert.Single(lua.storedObjs));
        // list is read before destroyAll, which destroys each stored object and empties the
        // registry; A was not stored, so it survives.
        lua.RunFunction("r = obj.list() obj.destroyAll() n = obj.count()");
        EngineLoop.RunFrames(1);
        Assert.Equal("D", Get(lua, "r"));
        Assert.Equal("0", Get(lua, "n"));
        Assert.True(d == null && a != null);
        // clearStored empties the registry without destroying A, so the following deleteStored(0)
        // finds nothing and logs.
        lua.RunFunction("obj.findUIDInScene(1) obj.clearStored() r = obj.count() obj.deleteStored(0)");
        Assert.Equal("0", Get(lua, "r"));
        Assert.True(a != null);
        Assert.Contains("[self] No object found at index: 0", Log);
    }

    [Fact]
    public void TriggerAndCollisionContactsStoreTheirScriptedOwner()
    {
        // storeTrigger is called twice in the handler and returns 0 both times. The name read back
        // is Cart, the scripted owner, not Wheel, whose collider made the contact.
        RunLUA pad = Lua("Pad", "function onTriggerEnter(n, t, u, id) r = obj.storeTrigger() .. obj.getStoredName(obj.storeTrigger()) end", true);
        pad.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        RunLUA cart = Lua("Cart", "");
        var wheel = Obj("Wheel", parent: cart.transform);
        wheel.AddComponent<BoxCollider>();
        wheel.AddComponent<Rigidbody>().isKinematic = true;
        // The cart starts 5 units away, so the first Run sees no contact; it is then moved onto
        // the pad for the second Run.
        cart.transform.position = new Vector3(5, 0, 0);
        Run(pad);
        cart.transform.position = Vector3.zero;
        Assert.Equal("0Cart", Run(pad));
        Assert.Equal("-1", pad.CheckVariable("obj.storeCollision()"));
    }

    // ---- 2. identity ----

    [Fact]
    public void ScriptRenamesRetagsRelayersAndNumbersItsObject()
    {
        // 'player' is stored as Player, matched to the existing tag whatever its case. Water is
        // layer 4, and the custom name goes to editorName while the GameObject name becomes Gate.
        RunLUA door = Lua("Door", @"obj.setStoredName(-1, 'Gate') obj.setStoredCustomName(-1, 'Main gate') obj.setStoredTag(-1, 'player')
            obj.setLayer('Water') obj.setUID(12)
            r = obj.getStoredName() .. '|' .. obj.getStoredCustomName() .. '|' .. obj.getStoredTag() .. '|' .. obj.getLayer() .. '|' .. obj.getUID(-1)");
        Assert.Equal("Gate|Main gate|Player|Water|12", Run(door));
        Assert.Equal(("Gate", "Player", 4, 12), (door.name, door.tag, door.gameObject.layer, door.GetComponent<ObjUID>().myUID));
        Assert.Equal("Main gate", door.editorName);
    }

    [Fact]
    public void AnUnknownLayerIsRefusedAndTheObjectKeepsItsLayer()
    {
        Assert.Equal("Water", Run(Lua("Door", "obj.setLayer('Water') obj.setLayer('NoSuchLayer') r = obj.getLayer()")));
        Assert.Contains("Error: A game object can only be in one layer. The layer needs to be in the range [0...31]", Log);
    }

    [Fact]
    public void TagsMatchTheValidTagsUnlessForcedAndCanReachTheCollider()
    {
        var box = Obj("Box");
        // Box is stored at 0. An unknown tag is ignored, so Box stays Untagged, until the fourth
        // argument true forces bogus on. The third argument true on -1 also tags m_Collider's
        // object. setAllTags reaches only stored objects, so Box becomes Respawn while the
        // script's object keeps Finish.
        RunLUA lua = Lua("Lever", @"obj.findChild('Box') obj.setStoredTag(0, 'bogus') a = obj.getStoredTag(0)
            obj.setStoredTag(0, 'bogus', false, true) b = obj.getStoredTag(0)
            obj.setStoredTag(-1, 'FINISH', true) obj.setAllTags('respawn') r = a .. ',' .. b .. ',' .. obj.getStoredTag(0)");
        box.transform.parent = lua.transform;
        var hit = Obj("Hitbox");
        lua.m_Collider = hit.AddComponent<BoxCollider>();
        Assert.Equal("Untagged,bogus,Respawn", Run(lua));
        Assert.Equal(("Finish", "Finish"), (lua.tag, hit.tag));
    }

    [Fact]
    public void ActiveStateFollowsTheValueGiven()
    {
        var lamp = Obj("Lamp", 3);
        RunLUA lua = Lua("self", "obj.findUIDInScene(3) obj.setStoredActive(-1, true) obj.setStoredActive(0, false)");
        Run(lua);
        Assert.True(lua.gameObject.activeSelf);
        Assert.False(lamp.activeSelf);
        lua.RunFunction("obj.setAllActive(true) obj.setStoredActive(-1, false)");
        Assert.True(lamp.activeSelf);
        Assert.False(lua.gameObject.activeSelf);
    }

    [Fact]
    public void StoredDataIsWorldThenLocalPoseAndScale()
    {
        var parent = Obj("Parent");
        parent.transform.position = new Vector3(10, 0, 0);
        // getStored gives fifteen numbers: world position, world Euler angles, local position,
        // local Euler angles, local scale. The parent at x 10 plus local x 1 gives world x 11. A
        // missing index gives empty strings.
        RunLUA lua = Lua("self", "r = obj.getStored(-1) .. '|' .. obj.getStored(3) .. '|' .. obj.getStoredName(3) .. obj.getStoredCustomName(3)");
        lua.transform.parent = parent.transform;
        lua.transform.localPosition = new Vector3(1, 2, 3);
        lua.transform.localScale = new Vector3(2, 2, 2);
        Assert.Equal("11,2,3,0,0,0,1,2,3,0,0,0,2,2,2||", Run(lua));
        Assert.Contains("[self] No object found at index: 3", Log);
    }

    // ---- 3. transforms ----

    static void Near(string expected, string csv)
    {
        // Compares two comma lists entry by entry within 0.001, after checking they have equal
        // length, so float formatting cannot fail the test.
        string[] e = expected.Split(','), a = csv.Split(',');
        Assert.Equal(e.Length, a.Length);
        for (int i = 0; i < e.Length; i++) Assert.True(System.Math.Abs(float.Parse(e[i]) - float.Parse(a[i])) < 1e-3f, expected + " != " + csv);
    }

    [Fact]
    public void ScriptMovesTurnsAndScalesItsObjectAndReadsItBack()
    {
        // moveStored and orientStored set values, while translateStored, rotateStored and
        // resizeStored add to them: (1,2,3) plus (1,0,0) is (2,2,3), and scale 2 plus (1,0,0) is
        // (3,2,2). Rolling 30 degrees after a 90 degree yaw gives forward (1,0,0), doubled by the
        // 2 to (2,0,0). The right axis rolls to (0.866,0.5,0) and the yaw then turns it to
        // (0,0.5,-0.866).
        RunLUA lua = Lua("Crane", @"obj.moveStored('1,2,3') obj.translateStored('1,0,0') obj.orientStored('0,90,0') obj.rotateStored('0,0,30')
            obj.scaleStored('2,2,2') obj.resizeStored('1,0,0')
            r = obj.getPos() .. '|' .. obj.getEuler() .. '|' .. obj.getScale() .. '|' .. obj.getForward(-1, 2) .. '|' .. obj.getRight(-1)
              .. '|' .. obj.getX() .. ',' .. obj.getY() .. ',' .. obj.getZ() .. '|' .. obj.getEulerX() .. ',' .. obj.getEulerY() .. ',' .. obj.getEulerZ()
              .. '|' .. obj.getScaleX() .. ',' .. obj.getScaleY() .. ',' .. obj.getScaleZ()");
        string[] r = Run(lua).Split('|');
        Near(new Vector3(2, 2, 3), lua.transform.position);
        Near(new Vector3(0, 90, 30), lua.transform.eulerAngles);
        Assert.Equal(new Vector3(3, 2, 2), lua.transform.localScale);
        Near("2,2,3", r[0]);
        Near("0,90,30", r[1]);
        Assert.Equal("3,2,2", r[2]);
        Near("2,0,0", r[3]);
        Near("0,0.5,-0.866", r[4]);
        Assert.Equal((r[0], r[2]), (r[5], r[7]));
        Near(r[1], r[6]);
    }

    [Fact]
    public void LocalCallsWorkInTheParentsSpaceAndBadInputChangesNothing()
    {
        // Hand's local position becomes (1,0,0), then (1,1,0). Arm's scale 2 makes that (2,2,0),
        // its 90 degree yaw turns it to (0,2,-2) and its x 10 shift gives world (10,2,-2). Local
        // yaw 10 plus Arm's 90 reads as world yaw 100.
        var arm = Obj("Arm");
        arm.transform.position = new Vector3(10, 0, 0);
        arm.transform.eulerAngles = new Vector3(0, 90, 0);
        arm.transform.localScale = new Vector3(2, 2, 2);
        var hand = Obj("Hand", 1, parent: arm.transform);
        string[] r = Run(@"obj.findUIDInScene(1) obj.moveStored('1,0,0', 0, true) obj.translateStored('0,1,0', 0, true)
            obj.orientStored('0,0,0', 0, true) obj.rotateStored('0,10,0', 0, true)
            a = obj.getPos(0) .. '|' .. obj.getPos(0, true) .. '|' .. obj.getEulerY(0) .. ',' .. obj.getEulerY(0, true) .. ',' .. obj.getX(0, true)
            obj.moveStored('7,7', 0) obj.moveStored('1,2,3', 9) obj.scaleStored('x,1,1', 0)
            r = a .. '|' .. obj.getPos(9) .. '|' .. obj.getX(9) .. ',' .. obj.getEulerY(9) .. ',' .. obj.getScaleZ(9)").Split('|');
        Near("10,2,-2", r[0]);
        Assert.Equal("1,1,0", r[1]);
        Near("100,10,1", r[2]);
        // A two-part vector and index 9 change nothing; a missing index reads as an empty position
        // and -1 from each single-value getter. In 'x,1,1' the x is read as 0, hence the scale
        // (0,1,1).
        Assert.Equal(("", "-1,-1,-1"), (r[3], r[4]));
        Near(new Vector3(10, 2, -2), hand.transform.position);
        Assert.Equal(new Vector3(0, 1, 1), hand.transform.localScale);
        Assert.Contains("[self] No object found at index: 9", Log);
    }

    [Fact]
    public void QuaternionsTravelAsWXYZ()
    {
        // The four numbers are read as w, x, y, z, so this is a 90 degree turn about Y; the final
        // three-part string leaves it in place.
        RunLUA lua = Lua("self", "obj.setQuaternion(-1, '0.7071068,0,0.7071068,0') r = obj.getQuaternion() obj.setQuaternion(-1, '1,0,0')");
        Near("0.7071068,0,0.7071068,0", Run(lua));
        Near(new Vector3(0, 90, 0), lua.transform.eulerAngles);
    }

    [Fact]
    public void ScriptLooksAtAndReparentsObjects()
    {
        var target = Obj("Target", 1);
        target.transform.position = new Vector3(0, 0, -5);
        Obj("Post", 2, "Finish").transform.position = new Vector3(50, 0, 0);
        var hook = Obj("Hook", 3, "Finish");
        hook.transform.position = new Vector3(1, 1, 1);
        // Facing Target at z -5 from the origin gives yaw 180. Post and Hook both carry Finish,
        // and the last argument 3 picks Hook by UID, with (0,1,0) as the local offset.
        RunLUA lua = Lua("self", "obj.findUIDInScene(1) obj.lookAt(-1, 0) r = obj.getEulerY() obj.parentToTag(-1, 'Finish', '0,1,0', 3)");
        Near("180", Run(lua));
        Assert.Same(hook.transform, lua.transform.parent);
        Assert.Equal(new Vector3(0, 1, 0), lua.transform.localPosition);
        // moveToParent sets the offset from Hook at (1,1,1) to (0,0,2), giving world (1,1,3).
        // setParent(0, -1) puts Target under the script's object and keeps Target's world
        // position.
        lua.RunFunction("obj.moveToParent(-1, '0,0,2') obj.setParent(0, -1)");
        Near(new Vector3(1, 1, 3), lua.transform.position);
        Assert.Same(lua.transform, target.transform.parent);
        Near(new Vector3(0, 0, -5), target.transform.position);
        lua.RunFunction("obj.nullParent(-1) obj.nullParent(0) obj.setParent(0, 5)");
        Assert.Null(lua.transform.parent);
        Assert.Null(target.transform.parent);
        Near(new Vector3(1, 1, 3), lua.transform.position);
        Assert.Contains("[self] One or both objects not found", Log);
    }

    // ---- 4. state snapshots ----

    [Fact]
    public void PoppingAStateRestoresParentPoseScaleAndActive()
    {
        var shelf = Obj("Shelf");
        var box = Obj("Box", 1, parent: shelf.transform);
        box.transform.localPosition = new Vector3(0, 1, 0);
        RunLUA lua = Lua("self", @"obj.findUIDInScene(1) obj.pushState(0) obj.nullParent(0) obj.moveStored('5,5,5', 0) obj.orientStored('0,45,0', 0)
            obj.scaleStored('3,3,3', 0) obj.setStoredActive(0, false)");
        Run(lua);
        Assert.False(box.activeSelf);
        lua.RunFunction("obj.popState(0)");
        Assert.True(box.activeSelf);
        Assert.Same(shelf.transform, box.transform.parent);
        Assert.Equal((new Vector3(0, 1, 0), Quaternion.identity, Vector3.one), (box.transform.position, box.transform.rotation, box.transform.localScale));
    }

    [Fact]
    public void StatesStackUpToTwentyAndCanBeCleared()
    {
        Obj("Box", 1);
        // Twenty-one pushes at x 1 to 21 keep the last twenty, so popping them all ends at x 2 and
        // the extra pop does nothing. clearStored drops Box's saved states with it: Box is found
        // again and moved to 9, and popState(0) then restores nothing, while the script's own
        // stack returns it to 2. clearStates(0) and clearAllStates empty both stacks, so the last
        // pops leave 4 and 9.
        RunLUA lua = Lua("self", @"for i = 1, 21 do obj.moveStored(i .. ',0,0') obj.pushState() end
            for i = 1, 21 do obj.popState() end a = obj.getX()
            obj.findUIDInScene(1) obj.pushState(0) obj.pushState() obj.moveStored('9,0,0') obj.clearStored() obj.findUIDInScene(1)
            obj.moveStored('9,0,0', 0) obj.popState(0) obj.popState() r = a .. ',' .. obj.getX() .. ',' .. obj.getX(0)
            obj.pushState() obj.pushState(0) obj.clearStates(0) obj.clearAllStates() obj.moveStored('4,0,0') obj.popState() obj.popState(0)
            q = obj.getX() .. ',' .. obj.getX(0)");
        Assert.Equal("2,2,9", Run(lua));
        Assert.Equal("4,9", Get(lua, "q"));
    }

    // ---- 5. creating objects ----

    [Fact]
    public void ScriptCreatesObjectsFromResourcesAndClonesThem()
    {
        var barrel = Obj("Barrel");
        barrel.AddComponent<BoxCollider>();
        Resources.Register("Props/Barrel", barrel);
        // createObject puts the resource at (1,2,3) with UID 40 as index 0. cloneObject copies it
        // to (4,0,0) as index 1, keeping its collider and UID. The missing index 7 gives -1.
        string r = Run("i = obj.createObject('Props/Barrel', 1, 2, 3, 40) c = obj.cloneObject(i, 4, 0, 0) r = i .. ',' .. c .. ',' .. obj.getUID(i) .. ',' .. obj.getStoredName(c) .. ',' .. obj.cloneObject(7)");
        Assert.Equal("0,1,40,Barrel(Clone)(Clone),-1", r);
        GameObject made = GameObject.Find("Barrel(Clone)"), copy = GameObject.Find("Barrel(Clone)(Clone)");
        Assert.Equal((new Vector3(1, 2, 3), new Vector3(4, 0, 0)), (made.transform.position, copy.transform.position));
        Assert.NotNull(copy.GetComponent<BoxCollider>());
        Assert.Equal(40, copy.GetComponent<ObjUID>().myUID);
    }

    [Fact]
    public void AnUnknownResourceCreatesNothingAndTheScriptGoesOn()
    {
        Assert.Equal("-1,0", Run("r = obj.createObject('Props/None', 0, 0, 0) .. ',' .. obj.count()"));
        Assert.Contains("[self] Unable to create object: Props/None", Log);
    }

    [Fact]
    public void AssetBundlesAreLookedUpInTheSaveFolderFirstAndAMissingOneGivesNothing()
    {
        LevelHandler.EditorSaveLevel = "Level1";
        System.IO.Directory.CreateDirectory(System.IO.Path.Combine(DataDir, "Level1"));
        System.IO.File.WriteAllText(System.IO.Path.Combine(DataDir, "trees.bundle"), "x");
        System.IO.File.WriteAllText(System.IO.Path.Combine(DataDir, "Level1", "trees.bundle"), "x");
        // Both bundle files hold plain text, so neither load succeeds. The missing file is logged
        // under DataDir, but trees.bundle is logged from the Level1 save folder, which is tried
        // first.
        Assert.Equal("-1,-1,0", Run("r = obj.createAsset('none.bundle', 'Tree', 0, 0, 0) .. ',' .. obj.createAsset('trees.bundle', 'Tree', 0, 0, 0) .. ',' .. obj.count()"));
        Assert.Contains("[self] Unable to access file: " + System.IO.Path.Combine(DataDir, "none.bundle"), Log);
        Assert.Contains(System.IO.Path.Combine(DataDir, "Level1", "trees.bundle"), Log);
    }

    [Fact]
    public void ObjChildrenLoadOnlyFromInsideTheDataFolder()
    {
        string obj = "v 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n";
        System.IO.File.WriteAllText(System.IO.Path.Combine(DataDir, "tri.obj"), obj);
        // Built by string concatenation, so the file sits beside the data folder, and '../' plus
        // its file name reaches it from inside that folder.
        string outside = DataDir + "_out.obj";
        System.IO.File.WriteAllText(outside, obj);
        try
        {
            // name is set by the RunFunction below, before the body runs at Run. The load inside
            // the data folder gives 0; the path leaving it and the missing file give -1.
            RunLUA lua = Lua("Stand", "r = obj.createObjChild(-1, 'tri.obj') .. ',' .. obj.createObjChild(-1, '../' .. name) .. ',' .. obj.createObjChild(-1, 'none.obj')");
            lua.RunFunction("name = '" + System.IO.Path.GetFileName(outside) + "'");
            lua.transform.position = new Vector3(3, 0, 0);
            Assert.Equal("0,-1,-1", Run(lua));
            Transform child = lua.transform.GetChild(0);
            // The loaded child has no offset of its own, so it sits at the parent's position
            // (3,0,0).
            Assert.Equal(new Vector3(3, 0, 0), child.position);
        }
        finally { System.IO.File.Delete(outside); }
    }

    [Fact]
    public void GltfLoadsAsAChildAndIsTintedAndNormalsReverse()
    {
        // Nine floats form the three vertices of one triangle, 36 bytes, placed in the glTF buffer
        // as a base64 data URI.
        var bytes = new byte[36];
        System.Buffer.BlockCopy(new float[] { 0, 0, 0, 1, 0, 0, 0, 1, 0 }, 0, bytes, 0, 36);
        System.IO.File.WriteAllText(System.IO.Path.Combine(DataDir, "tri.gltf"), @"{""asset"":{""version"":""2.0""},""scene"":0,""scenes"":[{""nodes"":[0]}],
            ""nodes"":[{""mesh"":0,""name"":""Tri""}],""meshes"":[{""primitives"":[{""attributes"":{""POSITION"":0},""material"":0}]}],
            ""materials"":[{""pbrMetallicRoughness"":{""baseColorFactor"":[0,0,1,1]}}],
            ""buffers"":[{""byteLength"":36,""uri"":""data:application/octet-stream;base64," + System.Convert.ToBase64String(bytes) + @"""}],
            ""bufferViews"":[{""buffer"":0,""byteLength"":36}],
            ""accessors"":[{""bufferView"":0,""componentType"":5126,""count"":3,""type"":""VEC3"",""min"":[0,0,0],""max"":[1,1,0]}]}");
        // colorGLTF tints the loaded child red over the file's blue; reverseNormals works on the
        // script object's own MeshFilter, the mesh built below.
        RunLUA lua = Lua("Statue", "obj.loadGLTF('tri.gltf') obj.colorGLTF('1,0,0') obj.reverseNormals()");
        var mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, normals = new[] { Vector3.back, Vector3.back, Vector3.back } };
        mesh.SetTriangles(new[] { 0, 1, 2 }, 0);
        lua.gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
        lua.transform.position = new Vector3(0, 0, 5);
        Run(lua);
        MeshRenderer model = lua.GetComponentInChildren<MeshRenderer>();
        Assert.Equal(new Vector3(0, 0, 5), model.transform.position);
        Assert.Equal(Color.red, model.material.GetColor("_Color"));
        Mesh flipped = lua.GetComponent<MeshFilter>().mesh;
        Assert.True(flipped.normals[0] == Vector3.forward);
        // Each normal turns from back to forward, and the first two indices of the triangle swap,
        // so 0,1,2 becomes 1,0,2.
        Assert.Equal(new[] { 1, 0, 2 }, flipped.GetTriangles(0));
        // A colour name instead of three numbers sets the material colour to white.
        lua.RunFunction("obj.colorGLTF('red')");
        Assert.Equal(Color.white, model.material.GetColor("_Color"));
    }
}
