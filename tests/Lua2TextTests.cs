using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Lua2TextTests : Lua2bTest
{
    static Camera MainCamera(Vector3 pos)
    {
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.transform.position = pos;
        return cam.AddComponent<Camera>();
    }

    static void Run(RunLUA lua, string script)
    {
        lua.script = script;
        lua.RunScript = true;
        EngineLoop.RunFrames(2);
    }

    [Fact]
    public void ScriptStylesItsOwnTextAndAStoredObjectsText()
    {
        MainCamera(new Vector3(1, 3, -10));
        var sign = new GameObject("sign") { tag = "Finish" };
        var lua = Lua(@"
            obj.set3DText('Hello')
            obj.set3DTextSize(48)
            obj.set3DTextColor('1,0,0,1')
            obj.set3DTextScale('2,2,2')
            obj.set3DTextOffset('0,3,0')
            obj.set3DTextEuler('0,90,0')
            t = obj.get3DText()
            off = obj.get3DTextOffset()
            e = obj.get3DTextEuler()
            local s = obj.tryStore('Finish')
            obj.set3DText('Shop', s)
            obj.set3DTextOffset('0,1,0', s)
            shop = obj.get3DText(s) .. '|' .. obj.get3DTextOffset(s)", pos: new Vector3(1, 0, 0), frames: 3);
        Assert.Equal("Hello", lua.CheckVariable("t"));
        Assert.Equal("0,3,0", lua.CheckVariable("off"));
        Assert.Equal(new[] { 0.0, 90.0, 0.0 }, System.Array.ConvertAll(lua.CheckVariable("e").Split(','), v => System.Math.Round(double.Parse(v), 3)));
        Assert.Equal(48, lua.m_Text.fontSize);
        Assert.Equal(Color.red, lua.m_Text.color);
        Assert.Equal(Vector3.one * 2, lua.m_TextObj.transform.localScale);
        Assert.Equal(new Vector3(1, 3, 0), lua.m_TextObj.transform.position);
        Assert.Equal(90f, lua.m_TextObj.transform.eulerAngles.y, 3);
        Assert.Equal("Shop|0,1,0", lua.CheckVariable("shop"));
        RunLUA signLua = sign.GetComponent<RunLUA>();
        Assert.Equal("Shop", signLua.m_Text.text);
        Assert.Equal(new Vector3(0, 1, 0), signLua.m_TextObj.transform.position);

        Run(lua, "obj.reset3DTextAngle() obj.set3DTextEuler('0,45,0', 0)");
        Assert.Equal(0f, Mathf.DeltaAngle(0, lua.m_TextObj.transform.eulerAngles.y), 3);
        Assert.Equal(45f, signLua.m_TextObj.transform.eulerAngles.y, 3);
        Run(lua, "obj.reset3DTextAngle(0)");
        Vector3 toCam = signLua.m_TextObj.transform.position - new Vector3(1, 3, -10);
        Assert.Equal(Mathf.Atan2(toCam.x, toCam.z) * Mathf.Rad2Deg, Mathf.DeltaAngle(0, signLua.m_TextObj.transform.eulerAngles.y), 2);
    }

    [Fact]
    public void AnIndexPastTheStoredObjectsChangesNothingAndIsLogged()
    {
        MainCamera(new Vector3(0, 0, -10));
        var lua = Lua("obj.set3DText('before') obj.set3DText('after', 5) obj.set3DTextSize(60, 5) t = obj.get3DText(5)");
        Assert.Equal("before", lua.m_Text.text);
        Assert.Equal(32, lua.m_Text.fontSize);
        Assert.Equal("", lua.CheckVariable("t"));
        Assert.Equal(3, System.Text.RegularExpressions.Regex.Matches(Log, @"\[obj\] No object found at index: 5").Count);
    }

    [Fact]
    public void FloatingTextShowsTheGivenTypeAtThePositionOrAtTheObject()
    {
        Camera cam = MainCamera(new Vector3(0, 0, -10));
        var types = ScriptableObject.CreateInstance<ScriptableTextTypeList>();
        for (int i = 0; i < 3; i++)
        {
            var type = ScriptableObject.CreateInstance<ScriptableText>();
            type._fontSize = 20 + i * 10;
            types.scriptableText.Add(type);
        }
        var floating = Add<FloatingText>("FloatingText");
        SetField(floating, "textTypeList", types);
        Lua("obj.floatingText('+5', '1,2,3', 1) obj.floatingText('here') obj.floatingText('none', '', 7)", pos: new Vector3(-2, 0, 0));
        var labels = floating.GetComponentsInChildren<FloatingTextComponent>(true);
        Assert.Equal(2, labels.Length);
        var first = labels[0].GetComponentInChildren<Text>(true);
        var second = labels[1].GetComponentInChildren<Text>(true);
        Assert.Equal("+5", first.text);
        Assert.Equal(30, first.fontSize);
        Assert.Equal(cam.WorldToScreenPoint(new Vector3(1, 2, 3)), labels[0].transform.position);
        Assert.Equal("here", second.text);
        Assert.Equal(40, second.fontSize);
        Assert.Equal(cam.WorldToScreenPoint(new Vector3(-2, 0, 0)), labels[1].transform.position);
        Assert.Contains("FloatingText: no text type 7", Log);
    }
}
