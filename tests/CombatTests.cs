/*
 * Tests the combat scripts together. The scripts are Attack's mouse-held laser raycast against a
 * layer mask, Health and Explosion when health reaches zero, the OnTrigger heal and damage zone,
 * FloatingText's pooled labels placed at screen points, and AudioManager's pooled sound sources.
 * Each test wires private fields with SetField, sets input through Input.SetMouseButton, and
 * advances time with EngineLoop.RunFrames. Results are read back through three helpers: the
 * visible label texts from Labels, the one playing clip from Playing, and the log.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The combat demo's scene: a main camera, the pooled AudioManager (four 0.1 s sounds) and FloatingText with the five types.
public class CombatTests : GameTest
{
    readonly Camera cam;
    readonly AudioManager audio;
    readonly FloatingText floating;
    /// <summary>
    /// xUnit makes a new test-class instance for each test, so every test gets a fresh type list
    /// and a freshly built scene.
    /// </summary>
    readonly ScriptableTextTypeList types = ScriptableObject.CreateInstance<ScriptableTextTypeList>();

    public CombatTests()
    {
        cam = Add<Camera>("cam");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 2, -20);
        audio = Add<AudioManager>("audio");
        // A pool of two sources; the audio test checks that it starts with two children and grows
        // to three.
        SetField(audio, "poolSize", 2);
        // Four sounds named s0 to s3; the tests expect index 2 on a laser hit, index 1 on a death,
        // and index 3 to reuse a free source.
        audio.sounds = Enumerable.Range(0, 4).Select(i => new AudioManager.Sound { name = "s" + i, clip = Clip("s" + i, 0.1f) }).ToArray();
        // The list order fixes the type indices: 0 heal, 1 damage, 2 critical, 3 miss, 4 tick, so
        // index 5 is unknown.
        foreach (string n in new[] { "heal", "damage", "critical", "miss", "tick" })
        {
            var type = ScriptableObject.CreateInstance<ScriptableText>();
            type.textTypeName = n;
            types.scriptableText.Add(type);
        }
        floating = Add<FloatingText>("floating");
        SetField(floating, "textTypeList", types);
    }

    // A silent 16-bit mono WAV file in the data folder, loaded as the project loads sounds.
    AudioClip Clip(string name, float seconds)
    {
        string path = Path.Combine(DataDir, name + ".wav");
        // At 8000 samples per second, a 0.1 s clip holds 800 samples.
        File.WriteAllBytes(path, Wav(8000, (int)(8000 * seconds)));
        return new WWW(path).GetAudioClip();
    }

    /// <summary>
    /// Unity's FindObjectsOfType skips inactive objects, so labels hidden back into the pool are
    /// not listed.
    /// </summary>
    static List<string> Labels() => Object.FindObjectsOfType<FloatingTextComponent>().Select(l => l.GetComponentInChildren<Text>().text).ToList();

    /// <summary>
    /// Single throws unless exactly one active source is playing.
    /// </summary>
    static AudioClip Playing() => Object.FindObjectsOfType<AudioSource>().Single(s => s.isPlaying).clip;

    static GameObject Body(string name, Vector3 at, int layer, float size = 1)
    {
        var go = new GameObject(name) { layer = layer };
        go.transform.position = at;
        go.AddComponent<BoxCollider>().size = Vector3.one * size;
        return go;
    }

    Attack Shooter(Vector3 at)
    {
        var shooter = Add<LineRenderer>("shooter");
        shooter.transform.position = at;
        var muzzle = new GameObject("muzzle");
        muzzle.transform.SetParent(shooter.transform, false);
        muzzle.transform.localPosition = Vector3.up;
        var attack = shooter.gameObject.AddComponent<Attack>();
        SetField(attack, "laserStartPoint", muzzle.transform);
        // Only layer 8 is hit: 1 << 8 = 256.
        attack.layerMask = 1 << 8;
        // One frame lets the attack start before the mouse button is held.
        EngineLoop.RunFrames(1);
        Input.SetMouseButton(0, true);
        return attack;
    }

    [Fact]
    public void AttackLaserHitsItsLayerShowsTheDamageAndLowersHealth()
    {
        // The decoy on layer 0 lies on the laser's path before the target but is outside the mask,
        // so the ray passes through it.
        Body("decoy", new Vector3(0, 1, 5), 0);
        var health = Body("target", new Vector3(0, 1, 10), 8).AddComponent<Health>();
        SetField(health, "maxHealth", 1e6f);
        var laser = Shooter(Vector3.zero).GetComponent<LineRenderer>();
        EngineLoop.RunFrames(1);
        Assert.True(laser.enabled);
        Assert.Equal(new Vector3(0, 1, 0), laser.GetPosition(0));
        // The muzzle sits at (0, 1, 0); the layer-8 box of size 1 centred at z = 10 has its near
        // face at z = 9.5, where the line ends.
        Assert.Equal(new Vector3(0, 1, 9.5f), laser.GetPosition(1));
        string shown = Assert.Single(Labels());
        // The number shown is the damage taken: with a million health the target survives, and
        // health falls by exactly the shown amount.
        Assert.Equal(1e6f - float.Parse(shown), GetField<float>(health, "currentHealth"));
        Assert.Same(audio.sounds[2].clip, Playing());
        EngineLoop.RunFrames(1);
        // One frame later the line renderer is off again.
        Assert.False(laser.enabled);
    }

    [Fact]
    public void AttackMissDrawsFiftyUnitsAndShowsMissAtTheShooter()
    {
        Body("offLayer", new Vector3(3, 1, 10), 0);
        var laser = Shooter(new Vector3(3, 0, 0)).GetComponent<LineRenderer>();
        EngineLoop.RunFrames(2);
        // The only body is off the mask, so the line runs 50 units forward from the muzzle (3, 1,
        // 0) to (3, 1, 50).
        Assert.Equal(new Vector3(3, 1, 50), laser.GetPosition(1));
        Assert.Equal(new[] { "miss" }, Labels());
        var label = Object.FindObjectOfType<FloatingTextComponent>();
        // The miss label sits at the screen point of the shooter's own position (3, 0, 0), not at
        // the muzzle.
        Assert.True(Vector3.Distance(cam.WorldToScreenPoint(new Vector3(3, 0, 0)), label.transform.position) < 0.01f);
    }

    [Fact]
    public void HealthAtZeroExplodesPushesBodiesWithin15AndHidesTheObject()
    {
        var target = Body("target", Vector3.zero, 8);
        var health = target.AddComponent<Health>();
        SetField(health, "maxHealth", 100f);
        SetField(target.AddComponent<Explosion>(), "explosionEffect", new GameObject("boom"));
        var near = Body("near", new Vector3(5, 0, 0), 0).AddComponent<Rigidbody>();
        var far = Body("far", new Vector3(20, 0, 0), 0).AddComponent<Rigidbody>();
        near.useGravity = far.useGravity = false;
        EngineLoop.RunFrames(1);
        // 60 of 100 leaves the target alive; the following 40 brings it to zero.
        health.DecreaseHealth(60);
        Assert.True(target.activeSelf);
        health.DecreaseHealth(40);
        Assert.False(target.activeSelf);
        Assert.Equal(Vector3.zero, GameObject.Find("boom(Clone)").transform.position);
        // The explosion's label is a number from 100 to 4999.
        Assert.InRange(int.Parse(Assert.Single(Labels())), 100, 4999);
        Assert.Same(audio.sounds[1].clip, Playing());
        EngineLoop.RunFrames(1);
        // The pushes show up after the next frame: the body 5 units away moves outward on +x,
        // while the one 20 units away, outside the 15-unit reach, stays still.
        Assert.True(near.velocity.x > 0);
        Assert.Equal(Vector3.zero, far.velocity);
        // The effect's clone still exists 91 frames after the death and is gone by frame 106.
        EngineLoop.RunFrames(90);
        Assert.NotNull(GameObject.Find("boom(Clone)"));
        EngineLoop.RunFrames(15);
        Assert.Null(GameObject.Find("boom(Clone)"));
    }

    [Fact]
    public void TriggerZoneTicksHealAndDamageTextsForLayer9Only()
    {
        // A trigger box of size 4 at the origin reaches 2 units each way, so both bodies start
        // inside it.
        var zone = Body("zone", Vector3.zero, 0, 4);
        zone.GetComponent<BoxCollider>().isTrigger = true;
        var ticker = zone.AddComponent<OnTrigger>();
        SetField(ticker, "value", 10);
        SetField(ticker, "heal", true);
        SetField(ticker, "damage", true);
        // The player on layer 9 carries a Rigidbody, which Unity physics needs to report trigger
        // contacts; gravity is off so it stays in the zone.
        Body("player", Vector3.zero, 9).AddComponent<Rigidbody>().useGravity = false;
        // The layer-0 body also sits inside the zone but must produce no texts.
        Body("other", new Vector3(-1.5f, 0, 0), 0).AddComponent<Rigidbody>().isKinematic = true;
        EngineLoop.RunFrames(10);
        // No tick has fired within the first ten frames.
        Assert.Empty(Labels());
        EngineLoop.RunFrames(10);
        List<string> shown = Labels();
        Assert.Equal(2, shown.Count);
        // Both texts of one tick carry the same number n: "+n" for the heal and "-n" for the
        // damage, with n from 0 to 9.
        string n = shown.Single(s => s[0] == '+').Substring(1);
        Assert.Contains("-" + n, shown);
        Assert.InRange(int.Parse(n), 0, 9);
    }

    [Fact]
    public void FloatingTextAnimatesAPooledLabelAtItsScreenPointThenHidesIt()
    {
        EngineLoop.RunFrames(1);
        var pos = new Vector3(1, 2, 0);
        // Type 1 is damage in the list built by the constructor.
        floating.InitializeScriptableText(1, pos, "250");
        var label = Object.FindObjectOfType<FloatingTextComponent>();
        Text text = label.GetComponentInChildren<Text>();
        Assert.Equal("250", text.text);
        EngineLoop.RunFrames(25);
        // The label's root stays at the screen point of the world position while its text
        // animates.
        Assert.True(Vector3.Distance(cam.WorldToScreenPoint(pos), label.transform.position) < 0.01f);
        // After 25 frames the text has risen to about 50 units and grown to a font size of about
        // 35.
        Assert.InRange(text.rectTransform.localPosition.y, 45f, 55f);
        Assert.InRange(text.fontSize, 34, 36);
        EngineLoop.RunFrames(30);
        // By frame 55 the label has been hidden back into the pool.
        Assert.False(label.gameObject.activeSelf);
        floating.InitializeScriptableText(3, pos, "miss");
        floating.InitializeScriptableText(0, pos, "+5");
        // The first new text reuses the hidden label, so it shows "miss", and the second needs
        // another label.
        Assert.True(label.gameObject.activeSelf);
        Assert.Equal("miss", text.text);
        Assert.Equal(new[] { "miss", "+5" }, Labels());
        Assert.Equal("miss", types.GetName(3));
    }

    [Fact]
    public void FloatingTextRefusesUnknownTypesAndMissingCamera()
    {
        EngineLoop.RunFrames(1);
        floating.InitializeScriptableText(5, Vector3.zero, "x");
        // Without the camera tagged MainCamera there is nowhere to place a label, so the second
        // call is refused as well.
        Object.DestroyImmediate(cam.gameObject);
        floating.InitializeScriptableText(1, Vector3.zero, "y");
        Assert.Empty(Labels());
        Assert.Contains("Warning: FloatingText: no text type 5", Log);
        Assert.Contains("Warning: FloatingText: no camera to place the text", Log);
    }

    [Fact]
    public void AudioManagerPlaysOnFreePooledSourcesReturnsThemAfterTheClipAndGrows()
    {
        EngineLoop.RunFrames(1);
        // Start fills the pool with two child sources.
        Assert.Equal(2, audio.transform.childCount);
        for (int i = 0; i < 3; i++) audio.PlayClip(i, Vector3.zero);
        // The third sound finds no free source, so the pool grows by one.
        Assert.Equal(3, audio.transform.childCount);
        AudioSource[] busy = audio.GetComponentsInChildren<AudioSource>();
        Assert.Equal(audio.sounds.Take(3).Select(s => s.clip), busy.Select(s => s.clip));
        Assert.All(busy, s => Assert.True(s.isPlaying));
        EngineLoop.RunFrames(4);
        // After four more frames the 0.1 s clips are still on their sources.
        Assert.Equal(3, audio.GetComponentsInChildren<AudioSource>().Length);
        EngineLoop.RunFrames(1);
        // After the fifth frame the finished sources are inactive, which GetComponentsInChildren
        // skips by default, but they remain children.
        Assert.Empty(audio.GetComponentsInChildren<AudioSource>());
        audio.PlayClip(3, Vector3.zero);
        // A free pooled source plays the fourth sound, so the child count stays at three.
        Assert.Equal(3, audio.transform.childCount);
        Assert.Same(audio.sounds[3].clip, Playing());
    }
}
