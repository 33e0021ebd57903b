/*
 * Exercises a script's 3D text: its own label, a stored object's label addressed by index, angles
 * that turn a label to face the main camera, calls with an index that has no stored object, and
 * floating text placed on the canvas at screen positions.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Lua2TextTests : Lua2bTest
{
    /// <summary>
    /// Tagged MainCamera because resetting a text angle turns the label toward this camera, as the
    /// checks below measure.
    /// </summary>
    static Camera MainCamera(Vector3 pos)
    {
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.transform.position = pos;
        return cam.AddComponent<Camera>();
    }

    [Fact]
    public void ScriptStylesItsOwnTextAndAStoredObjectsText()
    {
        MainCamera(new Vector3(1, 3, -10));
        var sign = new GameObject("sign") { tag = "Finish" };
        // The object sits at (1,0,0), so the offset (0,3,0) places the text at (1,3,0).
        var lua = Lua(@"
            obj.set3DText('Hello')
            obj.set3DTextSize(48)
            obj.set3DTextColor('1,0,0,1')
            obj.set3DTextScale('2,2,2')
            obj.set3DTextOffset('0,3,0')
            obj.set3DTextEuler('0,90,0')
            e = obj.get3DTextEuler()
            local s = obj.tryStore('Finish')
            obj.set3DText('Shop', s)
            obj.set3DTextOffset('0,1,0', s)
            shop = obj.get3DText(s) .. '|' .. obj.get3DTextOffset(s)", pos: new Vector3(1, 0, 0), frames: 3);
        // The Euler read-back is a comma-separated string. Rounding to 3 places absorbs float
        // noise such as 89.99999.
        Assert.Equal(new[] { 0.0, 90.0, 0.0 }, System.Array.ConvertAll(lua.CheckVariable("e").Split(','), v => System.Math.Round(double.Parse(v), 3)));
        Assert.Equal(48, lua.m_Text.fontSize);
        Assert.Equal(Color.red, lua.m_Text.color);
        Assert.Equal(Vector3.one * 2, lua.m_TextObj.transform.localScale);
        Assert.Equal(new Vector3(1, 3, 0), lua.m_TextObj.transform.position);
        Assert.Equal("Shop|0,1,0", lua.CheckVariable("shop"));
        RunLUA signLua = sign.GetComponent<RunLUA>();

        // Without an index the reset acts on the script's own label. Index 0 addresses the first
        // stored object, the sign.
        Rerun(lua, "obj.reset3DTextAngle() obj.set3DTextEuler('0,45,0', 0)", 2);
        // The own text at (1,3,0) sees the camera at (1,3,-10) straight along z, so atan2(0,10)
        // gives 0. DeltaAngle turns a reading of 360 into 0.
        Assert.Equal(0f, Mathf.DeltaAngle(0, lua.m_TextObj.transform.eulerAngles.y), 3);
        Assert.Equal(45f, signLua.m_TextObj.transform.eulerAngles.y, 3);
        Rerun(lua, "obj.reset3DTextAngle(0)", 2);
        // The yaw toward the camera is atan2(x, z) of the vector from the camera to the label.
        Vector3 toCam = signLua.m_TextObj.transform.position - new Vector3(1, 3, -10);
        Assert.Equal(Mathf.Atan2(toCam.x, toCam.z) * Mathf.Rad2Deg, Mathf.DeltaAngle(0, signLua.m_TextObj.transform.eulerAngles.y), 2);
    }

    [Fact]
    public void AnIndexPastTheStoredObjectsChangesNothingAndIsLogged()
    {
        MainCamera(new Vector3(0, 0, -10));
        // Nothing is stored, so index 5 is out of range for every call that passes it.
        var lua = Lua("obj.set3DText('before') obj.set3DText('after', 5) obj.set3DTextSize(60, 5) t = obj.get3DText(5)");
        Assert.Equal("before", lua.m_Text.text);
        // 32 is the size the text still has, so set3DTextSize with index 5 did not apply.
        Assert.Equal(32, lua.m_Text.fontSize);
        Assert.Equal("", lua.CheckVariable("t"));
        // Each of the three calls with index 5 logs the miss once.
        Assert.Equal(3, System.Text.RegularExpressions.Regex.Matches(Log, @"\[obj\] No object found at index: 5").Count);
    }

    [Fact]
    public void FloatingTextShowsTheGivenTypeAtThePositionOrAtTheObject()
    {
        // RunScript is false, so Ctl runs nothing until Rerun gives it a script.
        SaveLevel("lvl", LevelObj("Ctl", new Vector3(-2, 0, 0), lua: new { Script = "", RunScript = false }));
        Play("lvl", 3);
        // Type 1 is placed at the given position. With no position the label is placed at Ctl at
        // (-2,0,0). Type 5 is unknown, so it makes no label and only logs.
        Rerun(GameObject.Find("Objects/Ctl").GetComponent<RunLUA>(), "obj.floatingText('+5', '1,2,3', 1) obj.floatingText('here') obj.floatingText('none', '', 5)", 2);
        Camera cam = Camera.main;
        var labels = GameObject.Find("Canvas").GetComponentsInChildren<FloatingTextComponent>(true);
        Assert.Equal(new[] { "+5", "here" }, System.Array.ConvertAll(labels, l => l.GetComponentInChildren<Text>(true).text));
        // Labels are placed at the screen point of their world position.
        Assert.Equal(cam.WorldToScreenPoint(new Vector3(1, 2, 3)), labels[0].transform.position);
        Assert.Equal(cam.WorldToScreenPoint(new Vector3(-2, 0, 0)), labels[1].transform.position);
        Assert.Contains("FloatingText: no text type 5", Log);
    }
}
