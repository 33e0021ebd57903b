/*
 * Tests the project's small single-purpose components, one or two at a time. The followers copy
 * position, rotation, text, text colour and material from another object, while FaceTo and
 * Billiboard turn objects to a camera. The remaining tests cover light range from scale, reversed
 * mesh normals, scroll paging, activation rules, start-time helpers, scene keys, a mirror camera,
 * extra displays and cursor capture. Each test builds objects with Add or new GameObject, sets
 * private fields through SetField and advances with EngineLoop.RunFrames. It then asserts on
 * transforms, materials, active flags and the log, and several tests rely on the order in which
 * objects are made.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ComponentTests : GameTest
{
    [Fact]
    public void CopyPositionFollowsTargetWithOffset()
    {
        var target = new GameObject("target");
        var copy = Add<CopyPosition>("copy");
        copy.setTarget(target);
        copy.setOffset(new Vector3(0, 2, 0));
        target.transform.position = new Vector3(1, 1, 1);
        EngineLoop.RunFrames(1);
        // Target (1, 1, 1) plus offset (0, 2, 0) gives (1, 3, 1).
        Assert.Equal(new Vector3(1, 3, 1), copy.transform.position);
    }

    // The late follower is made first, so in Update mode it would run before its target moves.
    [Fact]
    public void CopyPositionInLateUpdateSeesThisFramesMove()
    {
        var late = Add<CopyPosition>("late");
        var mid = Add<CopyPosition>("mid");
        var lead = new GameObject("lead");
        mid.setTarget(lead);
        late.setTarget(mid.gameObject);
        late.setLateUpdate(true);
        late.setOffset(new Vector3(1, 0, 0));
        lead.transform.position = new Vector3(0, 0, 5);
        EngineLoop.RunFrames(1);
        // The mid follower has reached the lead's (0, 0, 5) in Update, so the late one lands at
        // (1, 0, 5) in the same frame.
        Assert.Equal(new Vector3(1, 0, 5), late.transform.position);
    }

    // The copy is made before its target, which turns to its lead in its own Update: the copy follows
    // in the same frame in LateUpdate mode, and one frame late in Update mode.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CopyRotationMatchesTargetWorldRotation(bool lateUpdate)
    {
        var parent = new GameObject("parent");
        parent.transform.rotation = Quaternion.Euler(0, 40, 0);
        var copy = Add<CopyRotation>("copy");
        var target = Add<CopyRotation>("target");
        var lead = new GameObject("lead");
        SetField(target, "m_target", lead);
        // Parenting the copy under a yawed parent checks that the world rotation is matched, not
        // the local one.
        copy.transform.SetParent(parent.transform);
        SetField(copy, "m_target", target.gameObject);
        SetField(copy, "m_LateUpdate", lateUpdate);
        lead.transform.rotation = Quaternion.Euler(10, 20, 30);
        EngineLoop.RunFrames(1);
        // In Update mode the copy ran before the target turned, so it still holds the target's
        // earlier identity rotation.
        Assert.True(Quaternion.Angle(lateUpdate ? lead.transform.rotation : Quaternion.identity, copy.transform.rotation) < 0.01f);
        EngineLoop.RunFrames(1);
        // By the second frame both modes have caught up with the lead.
        Assert.True(Quaternion.Angle(lead.transform.rotation, copy.transform.rotation) < 0.01f);
    }

    [Fact]
    public void CopyTextFollowsTheOtherTextMesh()
    {
        var source = Add<TextMesh>("source");
        var self = Add<TextMesh>("self");
        SetField(self.gameObject.AddComponent<CopyText>(), "copyFrom", source);
        source.text = "Score 5";
        // The text is copied each frame, as the second change shows.
        EngineLoop.RunFrames(1);
        Assert.Equal("Score 5", self.text);
        source.text = "Score 6";
        EngineLoop.RunFrames(1);
        Assert.Equal("Score 6", self.text);
    }

    [Fact]
    public void CopyTextColorTintsMaterialOrHidesWithoutTextMesh()
    {
        var label = Add<TextMesh>("label");
        label.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        label.gameObject.AddComponent<CopyTextColor>();
        label.color = Color.red;
        // A bare renderer has no TextMesh to take the colour from.
        var bare = Add<MeshRenderer>("bare").gameObject.AddComponent<CopyTextColor>();
        EngineLoop.RunFrames(1);
        Assert.Equal(Color.red, label.GetComponent<MeshRenderer>().material.color);
        // Without a TextMesh the component switches its object off rather than tinting it.
        Assert.False(bare.gameObject.activeSelf);
    }

    static MeshRenderer Painted(string name, Color color, Texture tex, Vector2 scale, Vector2 offset)
    {
        // Each renderer gets its own shared material built from the given colour, texture, scale
        // and offset.
        var r = Add<MeshRenderer>(name);
        r.sharedMaterial = new Material(Shader.Find("Standard")) { color = color, mainTexture = tex, mainTextureScale = scale, mainTextureOffset = offset };
        return r;
    }

    [Fact]
    public void CopyMaterialCopiesColourTextureOffsetAndFlippedScale()
    {
        var tex = new Texture2D(2, 2);
        var source = Painted("source", Color.green, tex, new Vector2(2, 3), new Vector2(0.5f, 0));
        var mine = Painted("mine", Color.white, null, Vector2.one, Vector2.zero);
        var copy = mine.gameObject.AddComponent<CopyMaterial>();
        SetField(copy, "copyFrom", source);
        SetField(copy, "flipY", true);
        // With flipY set, the copy negates both axes of the scale: (2, 3) becomes (-2, -3).
        EngineLoop.RunFrames(2);
        Material m = mine.material;
        Assert.Equal(Color.green, m.color);
        Assert.Same(tex, m.mainTexture);
        Assert.Equal(new Vector2(0.5f, 0), m.mainTextureOffset);
        Assert.Equal(new Vector2(-2, -3), m.mainTextureScale);
        // A source without a texture leaves ours.
        source.material.mainTexture = null;
        EngineLoop.RunFrames(1);
        Assert.Same(tex, m.mainTexture);
    }

    [Fact]
    public void FlipTextureCopiesOnceThenFollowsAfterASetter()
    {
        var source = Painted("source", Color.white, null, new Vector2(2, 1), Vector2.zero);
        var mine = Painted("mine", Color.white, null, Vector2.one, Vector2.zero);
        var flip = mine.gameObject.AddComponent<FlipTexture>();
        SetField(flip, "copyFrom", source);
        EngineLoop.RunFrames(1);
        // By default only X is negated, so (2, 1) becomes (-2, 1).
        Assert.Equal(new Vector2(-2, 1), mine.material.mainTextureScale);
        source.material.mainTextureScale = new Vector2(3, 1);
        // A later change on the source, here to (3, 1), is not picked up by itself.
        EngineLoop.RunFrames(1);
        Assert.Equal(new Vector2(-2, 1), mine.material.mainTextureScale);
        flip.setFlipY(true);
        EngineLoop.RunFrames(1);
        // A setter makes it copy again, now with Y also negated: (3, 1) becomes (-3, -1).
        Assert.Equal(new Vector2(-3, -1), mine.material.mainTextureScale);
    }

    // RunLUA's name texts: the back (-Z) faces the main camera and takes its pitch; the offset is added last.
    [Fact]
    public void FaceToTurnsToTheMainCameraWithFlipYawAndOffset()
    {
        var cam = Add<Camera>("cam");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        cam.transform.rotation = Quaternion.Euler(20, 0, 0);
        var face = Add<FaceTo>("face");
        // With flipYaw its back faces the camera at (0, 0, -10) from the origin, giving yaw 0 and
        // the camera's 20-degree pitch.
        face.flipYaw(true);
        var turned = Add<FaceTo>("turned");
        // Without flipYaw the front faces the camera (yaw 180), and the 90-degree offset then
        // gives 270.
        turned.setTarget(cam.gameObject);
        turned.setRotOff(new Vector3(0, 90, 0));
        EngineLoop.RunFrames(1);
        Assert.True(Quaternion.Angle(Quaternion.Euler(20, 0, 0), face.transform.rotation) < 0.05f);
        Assert.True(Quaternion.Angle(Quaternion.Euler(20, 270, 0), turned.transform.rotation) < 0.05f);
    }

    [Fact]
    public void BilliboardTakesTheCameraForward()
    {
        var cam = Add<Camera>("cam");
        cam.transform.rotation = Quaternion.Euler(30, 45, 0);
        var sign = Add<Billiboard>("sign");
        // The camera is given directly, since it carries no MainCamera tag here.
        sign.RenderCamera = cam;
        EngineLoop.RunFrames(1);
        Assert.True(Vector3.Distance(cam.transform.forward, sign.transform.forward) < 1e-4f);
    }

    [Fact]
    public void LightRangeFollowsXScale()
    {
        var light = Add<Light>("lamp");
        SetField(light.gameObject.AddComponent<LightRangeFromScale>(), "m_Light", light);
        light.transform.localScale = new Vector3(2, 5, 5);
        EngineLoop.RunFrames(1);
        // The range is ten times the X scale, so 2 gives 20 and 0.5 gives 5; Y and Z play no part.
        Assert.Equal(20f, light.range);
        light.transform.localScale = new Vector3(0.5f, 1, 1);
        EngineLoop.RunFrames(1);
        Assert.Equal(5f, light.range);
    }

    [Fact]
    public void ReverseNormalsFlipsNormalsAndWindingOnTheInstanceMesh()
    {
        var shared = new Mesh();
        shared.vertices = new[] { Vector3.zero, Vector3.right, Vector3.up, Vector3.one };
        shared.normals = new[] { Vector3.back, Vector3.back, Vector3.back, Vector3.up };
        shared.subMeshCount = 2;
        shared.SetTriangles(new[] { 0, 1, 2 }, 0);
        shared.SetTriangles(new[] { 1, 3, 2 }, 1);
        var filter = Add<MeshFilter>("room");
        filter.sharedMesh = shared;
        filter.gameObject.AddComponent<ReverseNormals>();
        EngineLoop.RunFrames(1);
        // Each normal is negated: back becomes forward and up becomes down.
        Assert.Equal(new[] { Vector3.forward, Vector3.forward, Vector3.forward, Vector3.down }, filter.mesh.normals);
        // Each triangle's first two indices swap, which reverses the winding in every sub-mesh:
        // (0, 1, 2) becomes (1, 0, 2) and (1, 3, 2) becomes (3, 1, 2).
        Assert.Equal(new[] { 1, 0, 2 }, filter.mesh.GetTriangles(0));
        Assert.Equal(new[] { 3, 1, 2 }, filter.mesh.GetTriangles(1));
        // In Unity, MeshFilter.mesh hands out an instance copy, so the shared mesh keeps its
        // original triangles.
        Assert.Equal(new[] { 0, 1, 2 }, shared.GetTriangles(0));
    }

    [Fact]
    public void ScrollbarPagesUpAndDownClamped()
    {
        var scroll = Add<ScrollRect>("list");
        var pager = scroll.gameObject.AddComponent<ScrollbarUpDown>();
        SetField(pager, "scrollPanel", scroll);
        scroll.verticalNormalizedPosition = 0.5f;
        // One page is 0.1, checked to four decimals because of float rounding: 0.5 becomes 0.6,
        // then two pages down give 0.4.
        pager.ChangePage(1);
        Assert.Equal(0.6f, scroll.verticalNormalizedPosition, 4);
        pager.ChangePage(-1);
        pager.ChangePage(-1);
        Assert.Equal(0.4f, scroll.verticalNormalizedPosition, 4);
        scroll.verticalNormalizedPosition = 0.95f;
        // An argument of 0 also moves upward, and 0.95 is clamped at 1.
        pager.ChangePage(0);
        Assert.Equal(1f, scroll.verticalNormalizedPosition);
        scroll.verticalNormalizedPosition = 0.05f;
        // One page down from 0.05 is clamped at 0.
        pager.ChangePage(-1);
        Assert.Equal(0f, scroll.verticalNormalizedPosition);
    }

    [Fact]
    public void DisableWhenHidesAWhileBIsActiveAndInverseShowsIt()
    {
        var a = new GameObject("a");
        var b = new GameObject("b");
        var shown = new GameObject("shown");
        shown.SetActive(false);
        SetField(Add<DisableWhen>("rule"), "m_Pairings", new List<DisableAIfB> { new DisableAIfB { a = a, b = b }, new DisableAIfB { a = shown, b = b, inverse = true } });
        EngineLoop.RunFrames(1);
        // While b is active, the plain pair hides a and the inverse pair shows its object.
        Assert.Equal((false, true), (a.activeSelf, shown.activeSelf));
        b.SetActive(false);
        EngineLoop.RunFrames(2);
        // With b inactive, both pairs reverse.
        Assert.Equal((true, false), (a.activeSelf, shown.activeSelf));
    }

    // The editor scene switches the lights (EditorBPanelTests); a toggle saved on, which Start clears, only here.
    [Fact]
    public void PreviewLightingStartsOffWhateverTheToggleSaved()
    {
        var toggle = Add<Toggle>("lighting");
        toggle.isOn = true;
        toggle.gameObject.AddComponent<TogglePreviewLighting>();
        EngineLoop.RunFrames(1);
        Assert.False(toggle.isOn);
    }

    [Fact]
    public void StartHelpersRemoveClickAndHide()
    {
        var placeholder = Add<DestroyGameObject>("placeholder").gameObject;
        var button = Add<Button>("button");
        int clicks = 0;
        button.onClick.AddListener(() => clicks++);
        button.interactable = false;
        // The button is not interactable, yet the clicker's click still reaches its listener once.
        Add<ClickBtnOnStart>("clicker").b = button;
        var editorOnly = Add<EditorOnlyObj>("gizmo").gameObject;
        EngineLoop.RunFrames(1);
        // The placeholder destroys its own object on start, so the reference compares equal to
        // null and Find no longer sees it.
        Assert.True(placeholder == null);
        Assert.Null(GameObject.Find("placeholder"));
        Assert.Equal(1, clicks);
        // With no object tagged IsEditor, the gizmo hides itself.
        Assert.False(editorOnly.activeSelf);
        new GameObject("editor").tag = "IsEditor";
        var kept = Add<EditorOnlyObj>("gizmo2").gameObject;
        Assert.True(kept.activeSelf);
    }

    [Fact]
    public void SceneKeysLoadTheirScenesAndEscapeQuits()
    {
        // Each registered scene builds one marker object, so the test can tell which scene is
        // loaded.
        SceneManager.RegisterScene("Structure_01", () => new GameObject("one"));
        SceneManager.RegisterScene("Structure_02", () => new GameObject("two"));
        Add<SceneSwitch>("switch");
        EngineLoop.RunFrames(1);
        Input.SetKey(KeyCode.Alpha2, true);
        EngineLoop.RunFrames(2);
        Assert.Equal("Structure_02", SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("two"));
        // Loading a scene removes the old scene's objects, the switch included, so a fresh switch
        // is added before each key.
        Assert.Null(GameObject.Find("switch"));
        Add<SceneSwitch>("switch");
        // The 2 key is released before 1 is pressed, so only one scene key is down at a time.
        Input.SetKey(KeyCode.Alpha2, false);
        Input.SetKey(KeyCode.Alpha1, true);
        EngineLoop.RunFrames(2);
        Assert.Equal("Structure_01", SceneManager.GetActiveScene().name);
        Assert.Null(GameObject.Find("two"));
        Add<SceneSwitch>("switch");
        Input.SetKey(KeyCode.Escape, true);
        EngineLoop.RunFrames(2);
        // Escape asks the loop to quit instead of loading a scene.
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void MirrorCameraRendersIntoA512TextureShownOnTheQuad()
    {
        var cam = Add<Camera>("mirrorCam");
        var quad = Add<MeshRenderer>("quad");
        quad.sharedMaterial = new Material(Shader.Find("Standard"));
        var mirror = Add<CreateMirror>("mirror");
        SetField(mirror, "m_Cam", cam);
        SetField(mirror, "m_Quad", quad);
        EngineLoop.RunFrames(1);
        RenderTexture rt = cam.targetTexture;
        // The camera renders into a new 512x512 texture with a 16-bit depth buffer, which must be
        // created before it is used.
        Assert.Equal((512, 512, 16), (rt.width, rt.height, rt.depth));
        Assert.True(rt.IsCreated());
        // The quad's material shows that same texture.
        Assert.Same(rt, quad.material.mainTexture);
    }

    [Fact]
    public void MultiDisplayCamActivatesItsDisplayOrDisablesItself()
    {
        Display[] saved = Display.displays;
        try
        {
            // Display.displays is shared across tests, so it is replaced with two displays here
            // and restored in finally.
            Display.displays = new[] { saved[0], new Display() };
            SetField(Add<MultiDisplayCam>("second"), "displayNo", 1);
            var third = Add<MultiDisplayCam>("third");
            SetField(third, "displayNo", 2);
            EngineLoop.RunFrames(1);
            // displayNo 1 is within the two displays, so that display is activated.
            Assert.True(Display.displays[1].active);
            // displayNo 2 is past the last index, so the object logs the message and switches
            // itself off.
            Assert.False(third.gameObject.activeSelf);
            Assert.Contains("[third] Not enough displays! Tried to use display on: 2. Disabling object", Log);
        }
        finally { Display.displays = saved; }
    }

    [Fact]
    public void CaptureMouseReleasesTheCursorOnEscapeAndOnDisable()
    {
        var capture = Add<CaptureMouse>("capture");
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        EngineLoop.RunFrames(1);
        // The lock holds as long as Escape is not pressed.
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Input.SetKey(KeyCode.Escape, true);
        EngineLoop.RunFrames(1);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        // Disabling the component frees and shows the cursor at once, without waiting for a frame.
        capture.enabled = false;
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
    }
}
