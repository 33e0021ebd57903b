/*
 * Runs scripts that dress their own object with accessories, then checks the result in two ways:
 * through Lua globals read with CheckVariable, and through the Accessory components and transforms
 * left in the scene. Names match regardless of case, and the tests expect each accessory under its
 * lowercased name in myAccessories, which Acc reads. Rerun executes more Lua on the same object so
 * that deletions can be checked. Unity's overloaded equality then reports destroyed accessories as
 * null.
 */
using Host;
using UnityEngine;
using Xunit;

public class Lua2AccessoryTests : Lua2bTest
{
    /// <summary>
    /// xUnit creates an instance per test, so scenes are registered again before each one.
    /// </summary>
    public Lua2AccessoryTests() => Scenes.Register();

    /// <summary>
    /// Gives null for a missing key instead of throwing, so a test can assert that an accessory is
    /// absent.
    /// </summary>
    static Accessory Acc(RunLUA lua, string key) => lua.myAccessories.TryGetValue(key, out Accessory a) ? a : null;

    [Fact]
    public void ScriptDressesItsObjectWithAccessories()
    {
        // The lowercase 'hat' clashes with 'Hat' and is expected to be refused with a log line.
        // 'HAT' still finds the accessory and 'boot' does not, giving truefalse.
        var lua = Lua(@"
            obj.addAccessory('Hat', '', '0,1,0', '0,45,0', '2,2,2')
            obj.addAccessory('Scarf')
            obj.addAccessory('hat')
            ex = tostring(obj.accessoryExists('HAT')) .. tostring(obj.accessoryExists('boot'))
            list = obj.listAccessories()
            obj.setAccessoryOffsetPos('hat', '0,0.5,0')
            obj.setAccessoryOffsetEuler('hat', '0,45,0')
            obj.setAccessoryOffsetScale('hat', '1,1,1')
            obj.setAccessoryColor('hat', '1,0,0')
            obj.setAccessoryShadows('hat', false)
            obj.setAccessoryLit('hat', false)
            obj.setAccessoryVisible('scarf', false)
            obj.accessoryParentTo('scarf', 'hat')
            parent = obj.getAccessoryParent('Scarf')", pos: new Vector3(5, 0, 0), frames: 2);
        Assert.Equal("truefalse", lua.CheckVariable("ex"));
        Assert.Equal("hat, scarf", lua.CheckVariable("list"));
        Assert.Equal("hat", lua.CheckVariable("parent"));
        Assert.Contains("[obj] Accessory 'hat'already exists!", Log);
        Accessory hat = Acc(lua, "hat"), scarf = Acc(lua, "scarf");
        Assert.Same(lua.transform, hat.transform.parent);
        Assert.Same(hat.transform, scarf.transform.parent);
        // Worked value: x 5 plus start 0,1,0 plus offset 0,0.5,0 gives 5,1.5,0.
        Assert.Equal("5,1.5,0", lua.CheckVariable("obj.accessoryRealPos('hat')"));
        Assert.Equal("1,0,0,1", lua.CheckVariable("obj.accessoryColor('hat')"));
        // Start and offset rotation are kept apart. The 2,2,2 passed to addAccessory goes to
        // localScale while scaleOffset is set to one, and setAccessoryLit(false) reads back as
        // unlit true.
        Assert.Equal((new Vector3(0, 45, 0), new Vector3(0, 45, 0), new Vector3(2, 2, 2), Vector3.one, false, true, false),
            (hat.startRot, hat.offsetRot, hat.localScale, hat.scaleOffset, hat.castShadows, hat.unlit, scarf.visible));

        Rerun(lua, "obj.deleteAccessory('HAT') left = obj.listAccessories()");
        Assert.Equal("", lua.CheckVariable("left"));
        // Deleting the parent by any casing also destroys its child scarf, while the script object
        // survives.
        Assert.True(hat == null && scarf == null && lua != null);
    }

    [Fact]
    public void AccessoriesCopyBetweenObjectsUnderTheSameKey()
    {
        var b = Lua("", "b", pos: new Vector3(10, 0, 0));
        b.gameObject.tag = "Finish";
        // b holds the Finish tag, so tryStore('Finish') returns its index. The copy to index 1
        // after storeSelf is expected to end in the refusal for self or a missing object.
        var a = Lua(@"
            obj.addAccessory('Hat', 'felt.png', '0,2,0')
            obj.setAccessoryOffsetPos('hat', '1,0,0')
            obj.setAccessoryColor('hat', '0,0,1,1')
            obj.addAccessory('Scarf')
            local i = obj.tryStore('Finish')
            obj.accessoryCopyTo(i, 'HAT')
            obj.accessoryCopyTo(i, 'boot')
            obj.storeSelf()
            obj.accessoryCopyTo(1, 'hat')", "a", frames: 2);
        Accessory copy = Acc(b, "hat");
        Assert.Same(b.transform, copy.transform.parent);
        // Worked value: b sits at x 10, and start 0,2,0 plus offset 1,0,0 gives 11,2,0.
        Assert.Equal(new Vector3(11, 2, 0), copy.transform.position);
        Assert.Equal(Color.blue, copy.color);
        // The colour must reach both the Accessory field and the material of its child named Lit.
        Assert.Equal(Color.blue, copy.transform.Find("Lit").GetComponent<Renderer>().material.color);
        Assert.Equal("felt.png", b.CheckVariable("obj.accessoryTexture('hat')"));
        Assert.Contains("[a] No accessory 'boot' found, does it exist!?", Log);
        Assert.Contains("[a] Unable to copy accessory to self or object is missing", Log);

        b.gameObject.tag = "Untagged";
        a.gameObject.tag = "Respawn";
        Rerun(b, "local i = obj.tryStore('Respawn') obj.accessoryCopyFrom(i, 'scarf') obj.deleteAccessory('hat') list = obj.listAccessories()");
        Assert.Equal("scarf", b.CheckVariable("list"));
        Assert.Same(b.transform, Acc(b, "scarf").transform.parent);
        // Deleting b's hat destroys only b's copy; a keeps its own hat and scarf.
        Assert.True(copy == null);
        Assert.Equal("hat, scarf", a.CheckVariable("obj.listAccessories()"));
        Assert.NotNull(Acc(a, "hat"));
    }

    [Fact]
    public void AClonedObjectFindsAndRemovesItsAccessoriesByTheirNames()
    {
        var knight = Lua("obj.addAccessory('Hat')", "knight");
        knight.gameObject.tag = "Player";
        Lua("obj.cloneObject(obj.tryStore('Player'), 3, 0, 0)", "spawner");
        var clone = GameObject.Find("knight(Clone)").GetComponent<RunLUA>();
        // Taken before the clone's script runs, so the later null check proves that this inherited
        // child was destroyed.
        Accessory hat = clone.GetComponentInChildren<Accessory>();
        Rerun(clone, "has = obj.accessoryExists('hat') list = obj.listAccessories() obj.deleteAccessory('hat') after = obj.listAccessories()");
        Assert.Equal("true", clone.CheckVariable("tostring(has)"));
        Assert.Equal("hat", clone.CheckVariable("list"));
        Assert.Equal("", clone.CheckVariable("after"));
        Assert.True(hat == null);
        Assert.Equal("hat", knight.CheckVariable("obj.listAccessories()"));
    }

    [Fact]
    public void StartPoseUnparentAndDeleteAll()
    {
        // The two-component start position is expected to be ignored, so 1,2,3 stays. After
        // unparenting, the bow's parent reads as an empty string.
        var lua = Lua(@"
            obj.addAccessory('Hat') obj.addAccessory('Bow')
            obj.setAccessoryStartPos('hat', '1,2,3') obj.setAccessoryStartPos('hat', '9,9')
            obj.setAccessoryStartEuler('hat', '0,30,0') obj.setAccessoryStartScale('hat', '2,2,2')
            obj.setAccessoryBacksideMirror('hat', false)
            obj.accessoryParentTo('bow', 'hat') obj.accessoryUnparent('bow')
            start = obj.accesssoryStartPos('hat') .. '|' .. obj.accesssoryStartScale('hat') .. '|' .. obj.getAccessoryParent('bow')
            mirror = obj.accessoryBacksideMirror('hat')
            obj.setAccessoryColor('boot', '1,0,0')", frames: 2);
        Accessory hat = Acc(lua, "hat"), bow = Acc(lua, "bow");
        Assert.Equal("1,2,3|2,2,2|", lua.CheckVariable("start"));
        Assert.Equal("false", lua.CheckVariable("tostring(mirror)"));
        Assert.Equal(new Vector3(1, 2, 3), hat.transform.localPosition);
        Assert.Equal(30f, float.Parse(lua.CheckVariable("obj.accessoryRealEuler('hat')").Split(',')[1]), 3);
        Assert.Same(lua.transform, bow.transform.parent);
        // Unparenting must also drop the bow from the hat's child list.
        Assert.Empty(hat.myChildren);
        Assert.Contains("[obj] Couldn't find the accessory 'boot' does it exist?", Log);
        Rerun(lua, "obj.deleteAllAccessories() left = obj.listAccessories()");
        Assert.Equal("", lua.CheckVariable("left"));
        Assert.True(hat == null && bow == null);
    }
}
