/*
 * Tests the Accessory component by running it inside the engine loop. Each test builds an owner
 * object with an accessory under it and wires the accessory's private objects and lists through
 * SetField. It then advances with EngineLoop.RunFrames and checks four things: the rebuilt pose,
 * the lit, unlit and visible switches, the material settings pushed to its renderers, and the
 * texture looked up by file name in the level folder and then the data folder. A further test
 * covers accessories that remove themselves when their object is destroyed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class AccessoryTests : GameTest
{
    /// <summary>
    /// Two small PNG images as base64, written to disk by the texture test; only the sizes and the
    /// first pixel that the test asserts are relied on.
    /// </summary>
    const string RedPng3x2 = "iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAYAAACddGYaAAAAEUlEQVR4nGP4z8DwH4YZkDkAm34L9XKwuTwAAAAASUVORK5CYII=";
    const string BluePng2x1 = "iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAYAAAD0In+KAAAADklEQVR4nGNgYPj/H4QBDfsD/Yde1YcAAAAASUVORK5CYII=";

    // An accessory made under its parent at local (0, 1, 0), so Awake records that pose.
    static Accessory Under(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = Vector3.up;
        return go.AddComponent<Accessory>();
    }

    /// <summary>
    /// Each renderer gets its own Standard material with a texture scale of (2, 1), so a flipped
    /// back face can be told apart as (-2, 1).
    /// </summary>
    static MeshRenderer Renderer(string name, Transform parent)
    {
        var r = new GameObject(name).AddComponent<MeshRenderer>();
        r.transform.SetParent(parent, false);
        r.sharedMaterial = new Material(Shader.Find("Standard")) { mainTextureScale = new Vector2(2, 1) };
        return r;
    }

    [Fact]
    public void AccessoryRebuildsItsPoseAndPushesLookToItsParts()
    {
        Accessory hat = Under(new GameObject("owner"), "hat");
        var lit = new GameObject("lit");
        var unlit = new GameObject("unlit");
        lit.transform.SetParent(hat.transform);
        unlit.transform.SetParent(hat.transform);
        MeshRenderer front = Renderer("front", lit.transform);
        MeshRenderer back = Renderer("back", lit.transform);
        // The back face copies its texture settings from the front renderer, as FlipTexture does
        // in ComponentTests.
        var flip = back.gameObject.AddComponent<FlipTexture>();
        SetField(flip, "copyFrom", front);
        // The private lit and unlit roots, renderers and back faces are set directly because the
        // test builds the hierarchy by hand.
        SetField(hat, "obj_lit", lit);
        SetField(hat, "obj_unlit", unlit);
        SetField(hat, "obj_renderers", new List<Renderer> { front });
        SetField(hat, "obj_backsides", new List<FlipTexture> { flip });
        hat.offsetPos = new Vector3(1, 0, 0);
        hat.offsetRot = new Vector3(0, 45, 0);
        hat.scaleOffset = Vector3.one;
        // The first frame lets the accessory record its starting pose under the owner.
        EngineLoop.RunFrames(1);
        // Moving the hat away shows that the pose is rebuilt every frame from the recorded values,
        // not only once.
        hat.transform.localPosition = new Vector3(5, 5, 5);
        EngineLoop.RunFrames(1);
        // The recorded local position (0, 1, 0) plus offsetPos (1, 0, 0) gives (1, 1, 0).
        Assert.Equal(new Vector3(1, 1, 0), hat.transform.localPosition);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 45, 0), hat.transform.localRotation) < 0.01f);
        // The expected (2, 2, 2) comes from a starting scale of one and a scaleOffset of one.
        Assert.Equal(new Vector3(2, 2, 2), hat.transform.localScale);
        Assert.Equal((true, false), (lit.activeSelf, unlit.activeSelf));
        // The back face shows the front's (2, 1) scale mirrored on X while flipBackside keeps its
        // default.
        Assert.Equal(new Vector2(-2, 1), back.material.mainTextureScale);
        hat.flipBackside = false;
        hat.castShadows = false;
        hat.color = Color.red;
        EngineLoop.RunFrames(2);
        // With flipBackside off, the back face takes the front's (2, 1) scale unmirrored.
        Assert.Equal(new Vector2(2, 1), back.material.mainTextureScale);
        Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.Off, front.shadowCastingMode);
        Assert.Equal(Color.red, front.material.color);
        // Switching to unlit swaps which of the two child roots is active.
        hat.unlit = true;
        EngineLoop.RunFrames(1);
        Assert.Equal((false, true), (lit.activeSelf, unlit.activeSelf));
        // An invisible accessory turns off both roots, whatever unlit says.
        hat.visible = false;
        EngineLoop.RunFrames(1);
        Assert.Equal((false, false), (lit.activeSelf, unlit.activeSelf));
    }

    [Fact]
    public void AccessoryTextureComesFromTheLevelFolderThenTheDataFolder()
    {
        // The level folder "level1" and the data folder both hold a skin.png of different sizes,
        // while only.png exists in the data folder alone.
        LevelHandler.SetDataDir(DataDir);
        LevelHandler.EditorSaveLevel = "level1";
        Directory.CreateDirectory(Path.Combine(DataDir, "level1"));
        File.WriteAllBytes(Path.Combine(DataDir, "level1", "skin.png"), Convert.FromBase64String(RedPng3x2));
        File.WriteAllBytes(Path.Combine(DataDir, "skin.png"), Convert.FromBase64String(BluePng2x1));
        File.WriteAllBytes(Path.Combine(DataDir, "only.png"), Convert.FromBase64String(BluePng2x1));
        Accessory hat = Under(new GameObject("owner"), "hat");
        MeshRenderer front = Renderer("front", hat.transform);
        SetField(hat, "obj_renderers", new List<Renderer> { front });
        hat.materialName = "skin.png";
        EngineLoop.RunFrames(1);
        Texture first = front.material.mainTexture;
        // The 3x2 size and the red first pixel show that the level folder's skin.png wins over the
        // data folder's copy.
        Assert.Equal((3, 2), (first.width, first.height));
        Assert.Equal(Color.red, ((Texture2D)first).GetPixel(0, 0));
        hat.materialName = "only.png";
        EngineLoop.RunFrames(1);
        Assert.Equal((2, 1), (front.material.mainTexture.width, front.material.mainTexture.height));
        // The texture loaded before is destroyed when a new one replaces it; Unity's equality
        // makes a destroyed object compare equal to null.
        Assert.True(first == null);
        // A name found in neither folder leaves the 2-pixel-wide texture from only.png in place.
        hat.materialName = "missing.png";
        EngineLoop.RunFrames(1);
        Assert.Equal(2, front.material.mainTexture.width);
    }

    [Fact]
    public void AccessoryDeletesItselfWhenItsObjectIsGone()
    {
        Accessory hat = Under(new GameObject("owner"), "hat");
        // The bow is made directly under the hat, while the feather is attached through
        // ParentToAccessory; both are expected in myChildren, in that order.
        Accessory bow = Under(hat.gameObject, "bow");
        var other = new GameObject("other");
        Accessory feather = Under(other, "feather");
        feather.ParentToAccessory(hat);
        Assert.Equal(new[] { bow, feather }, hat.myChildren);
        // Destroying the feather's own parent object should make the feather delete itself within
        // two frames and drop out of the hat's child list.
        UnityEngine.Object.Destroy(other);
        EngineLoop.RunFrames(2);
        Assert.True(feather == null);
        Assert.Equal(new[] { bow }, hat.myChildren);
    }
}
