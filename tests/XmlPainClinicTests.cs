/*
 * Checks PainClinicUI, wired by hand through its private fields, against the globals that Lua
 * scripts and LevelHandler share. Setting the PainClinicUI bool alone is not enough: navigation is
 * expected only once a script also sets PainClinicMode to 1. The chosen view's name is published
 * as PainClinicCam, the caption shows that view's text, and the labels toggle is published as
 * PainClinicLabels. A RunLUA object writes these globals and reads them back, so both sides see
 * the same values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class XmlPainClinicTests : XmlTest
{
    [Fact]
    public void CameraViewsCaptionsAndLabelsThroughLuaGlobals()
    {
        var nav = new GameObject("CamNav");
        var panel = new GameObject("CamTextPanel");
        panel.SetActive(false);
        var caption = Add<Text>("CamText");
        var ui = Add<PainClinicUI>("PainClinicUI");
        SetField(ui, "m_CamNav", nav);
        SetField(ui, "m_CamTextPanel", panel);
        SetField(ui, "m_CamTextObj", caption);
        SetField(ui, "m_CamViews", new List<string> { "Front", "Side", "Top" });
        SetField(ui, "m_CamViewText", new List<string> { "Reception", "", "Overview" });
        LevelHandler.storeBool("PainClinicUI", true);
        EngineLoop.RunFrames(1);
        Assert.False(nav.activeSelf);

        var lua = Add<RunLUA>("level");
        // The variable mode is nil unless prepended, so the script sets mode 1 by default.
        const string script = "obj.setGlobalBool('PainClinicUI', true) obj.setGlobalInt('PainClinicMode', mode or 1) cam = obj.globalStr('PainClinicCam') labels = obj.globalBool('PainClinicLabels')";
        lua.script = script;
        lua.RunScript = true;
        EngineLoop.RunFrames(2);
        // After the script runs, navigation and caption are shown and the first view, Front, is
        // published.
        Assert.Equal((true, true, "Front", "Reception"), (nav.activeSelf, panel.activeSelf, LevelHandler.getStr("PainClinicCam"), caption.text));
        // View 1 has an empty caption, so the Reception text is expected to stay.
        ui.setCamView(1);
        EngineLoop.RunFrames(1);
        Assert.Equal(("Side", "Reception"), (LevelHandler.getStr("PainClinicCam"), caption.text));
        ui.setCamView(2);
        ui.toggleLabels();
        lua.RunScript = true;
        EngineLoop.RunFrames(1);
        // Rerunning the script reads the new view and the labels flag back into Lua variables.
        Assert.Equal(("Top", "Overview", "Top", "true"), (LevelHandler.getStr("PainClinicCam"), caption.text, lua.CheckVariable("cam"), lua.CheckVariable("tostring(labels)")));
        // Index 3 is past the three views and is expected to give Front, and a second toggle turns
        // labels off.
        ui.setCamView(3);
        ui.toggleLabels();
        EngineLoop.RunFrames(1);
        Assert.Equal(("Front", false), (LevelHandler.getStr("PainClinicCam"), LevelHandler.getBool("PainClinicLabels")));

        // Mode 2 hides navigation.
        lua.script = "mode = 2 " + script;
        lua.RunScript = true;
        EngineLoop.RunFrames(2);
        Assert.False(nav.activeSelf);
        lua.script = "mode = 1 " + script;
        lua.RunScript = true;
        ui.setCamView(2);
        EngineLoop.RunFrames(2);
        // Clearing the UI bool hides navigation but keeps the view Top; the next script run shows
        // navigation again and resets the view to Front.
        LevelHandler.storeBool("PainClinicUI", false);
        EngineLoop.RunFrames(1);
        Assert.Equal((false, "Top"), (nav.activeSelf, LevelHandler.getStr("PainClinicCam")));
        lua.RunScript = true;
        EngineLoop.RunFrames(2);
        Assert.Equal((true, "Front"), (nav.activeSelf, LevelHandler.getStr("PainClinicCam")));
    }
}
