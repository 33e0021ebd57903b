/*
 * Checks the line, trail, particle and sprite calls a script makes on its object against the Unity
 * component that Obj attaches by type. Each test reads that component's properties after the
 * script has run. Scripts gather their answers into r, which Run returns. On an object lacking the
 * component, the same calls are expected to log and give 0, -1 or empty strings. Textures come
 * from small PNGs saved to the data folder beforehand.
 */
using UnityEngine;
using Xunit;

public class Lua2EffectsTests : Lua2ABase
{
    [Fact]
    public void ScriptBuildsALineItsRendererDraws()
    {
        // Trace: '7,8' becomes 7,8,0 and the lone '9' adds nothing, leaving three points. Point 1
        // becomes 0,1,0 and index 5 is ignored. Removing point 0 leaves 0,1,0 and 7,8,0, while
        // indexes 7 and -1 change nothing. Reads out of range give empty strings, hence 2 0,1,0
        // 7,8,0 [].
        RunLUA lua = Obj("obj.addLinePoint('1,2,3') obj.addLinePoint(4, 5, 6) obj.addLinePoint('7,8') obj.addLinePoint('9') obj.setLinePoint(1, '0,1,0') obj.setLinePoint(5, '1,1,1')"
            + " obj.removeLinePoint(0) obj.removeLinePoint(7) obj.removeLinePoint(-1) obj.setLinePoint(-1, '1,1,1') r = obj.getLinePointTotal() .. ' ' .. obj.getLinePointPos(0) .. ' ' .. obj.getLinePointPos(1) .. ' [' .. obj.getLinePointPos(2) .. obj.getLinePointPos(-1) .. ']'",
            typeof(LineRenderer));
        Assert.Equal("2 0,1,0 7,8,0 []", Run(lua));
        LineRenderer line = lua.GetComponent<LineRenderer>();
        Assert.Equal((2, new Vector3(0, 1, 0), new Vector3(7, 8, 0)), (line.positionCount, line.GetPosition(0), line.GetPosition(1)));

        lua.RunFunction("obj.clearLine()");
        Assert.Equal((0, "0"), (line.positionCount, lua.CheckVariable("obj.getLinePointTotal()")));
    }

    [Fact]
    public void LineCallsWithoutALineRendererLog()
    {
        // Without a LineRenderer the calls only log, and the point total reads 0.
        RunLUA lua = Obj("obj.addLinePoint('1,2,3') obj.clearLine() r = obj.getLinePointTotal()");
        Assert.Equal("0", Run(lua));
        Assert.Contains("[self] No line renderer attached!", Log);
    }

    [Fact]
    public void ScriptSetsItsTrail()
    {
        Save("streak.png", Png(8, 2, new Color32(255, 255, 0, 255)));
        // The two-component '0,1' colour is expected to be ignored, so red stands. Time and size
        // read back as 2 and 0.5.
        RunLUA lua = Obj("obj.setTrailTime(2) obj.setTrailTexture('streak.png') obj.setTrailTextureStretch(true) obj.setTrailColor('1,0,0,1') obj.setTrailColor('0,1')"
            + " obj.setTrailSize(0.5) r = table.concat({obj.getTrailTime(), obj.getTrailColor(), obj.getTrailSize()}, ' ')", typeof(TrailRenderer));
        TrailRenderer trail = lua.GetComponent<TrailRenderer>();
        // Gives the trail a material for the texture call to fill.
        trail.sharedMaterial = new Material(Shader.Find("Particles/Standard Unlit"));
        Assert.Equal("2 1,0,0,1 0.5", Run(lua));
        Assert.Equal((Color.red, 0.5f, LineTextureMode.Stretch), (trail.endColor, trail.endWidth, trail.textureMode));
        Assert.Equal(8, trail.material.mainTexture.width);
        // A three-component colour gets alpha 1, as Color.blue has, and false switches the texture
        // back to tiling.
        lua.RunFunction("obj.setTrailColor('0,0,1') obj.setTrailTextureStretch(false)");
        Assert.Equal(Color.blue, trail.startColor);
        Assert.Equal(LineTextureMode.Tile, trail.textureMode);
    }

    [Fact]
    public void ScriptTunesAndPlaysItsParticles()
    {
        Save("spark.png", Png(4, 4, new Color32(255, 255, 255, 255)));
        var rock = new GameObject("rock");
        rock.tag = "Finish";
        rock.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.up, Vector3.right } };
        rock.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { color = Color.gray };
        // particlesPlaying is false after stopParticles and true after playParticles.
        // setParticleMesh takes the stored index of the object tagged Finish.
        RunLUA lua = Obj("obj.stopParticles() a = obj.particlesPlaying() obj.playParticles() obj.clearParticles() obj.setParticleRate(20) obj.setParticleLife(3)"
            + " obj.setParticleSpeed(4) obj.setParticleGravity(0.5) obj.setParticleSize(0.25) obj.setParticleRotation(90) obj.setParticleConeShape(30, 2)"
            + " obj.setParticleColor('0,1,0') obj.setParticleMesh(obj.tryStore('Finish')) obj.setParticleTexture('spark.png')"
            + " r = table.concat({tostring(a), tostring(obj.particlesPlaying()), obj.getParticleRate(), obj.getParticleLife(), obj.getParticleSpeed(),"
            + " obj.getParticleGravity(), obj.getParticleSize(), obj.getParticleRotation(), obj.getParticleColor()}, ' ')", typeof(ParticleSystem));
        var rend = lua.GetComponent<ParticleSystemRenderer>();
        rend.sharedMaterial = new Material(Shader.Find("Particles/Standard Unlit"));
        Assert.Equal("false true 20 3 4 0.5 0.25 90 0,1,0,1", Run(lua));
        ParticleSystem ps = lua.GetComponent<ParticleSystem>();
        Assert.Equal((ParticleSystemShapeType.Cone, 30f, 2f), (ps.shape.shapeType, ps.shape.angle, ps.shape.radius));
        Assert.Equal((ParticleSystemRenderMode.Mesh, 3, Color.gray), (rend.renderMode, rend.mesh.vertexCount, rend.material.color));
        // The renderer gets a copy of the rock's three-vertex mesh, not the same instance.
        Assert.NotSame(rock.GetComponent<MeshFilter>().sharedMesh, rend.mesh);
        Assert.Equal(4, rend.material.mainTexture.width);
        // Four numbers set alpha 0.5, and the two-component string after them is expected to
        // change nothing.
        lua.RunFunction("obj.setParticleColor(1, 0, 0, 0.5) obj.setParticleColor('1,1')");
        Assert.Equal(new Color(1, 0, 0, 0.5f), ps.main.startColor.color);
    }

    [Fact]
    public void ParticleCallsWithoutASystemLogAndReturnMinusOne()
    {
        // With no ParticleSystem, the numeric getters give -1 and the colour getter gives an empty
        // string.
        RunLUA lua = Obj("obj.playParticles() obj.setParticleMesh(0) r = obj.getParticleRate() .. ' ' .. obj.getParticleSize() .. ' [' .. obj.getParticleColor() .. ']'");
        Assert.Equal("-1 -1 []", Run(lua));
        Assert.Contains("[self] No particle system attached!", Log);
    }

    [Fact]
    public void ScriptSetsAndLoadsItsSprite()
    {
        Save("face.png", Png(16, 8, new Color32(0, 0, 255, 255)));
        RunLUA lua = Obj("obj.enableSprite(false) a = obj.getSpriteEnabled() obj.setSpriteColor('1,0,0,0.5') obj.setSpriteOrder(3) obj.setSpriteLayer('Front') obj.loadSprite('face.png')"
            + " r = table.concat({tostring(a), obj.getSpriteColor(), obj.spriteOrder(), obj.spriteLayer()}, ' ')", typeof(SpriteRenderer));
        Assert.Equal("false 1,0,0,0.5 3 Front", Run(lua));
        SpriteRenderer sprite = lua.GetComponent<SpriteRenderer>();
        // The loaded sprite's rect spans the whole 16x8 image.
        Assert.Equal(new Rect(0, 0, 16, 8), sprite.sprite.rect);
    }

    [Fact]
    public void SpriteCallsWithoutASpriteLog()
    {
        // Without a SpriteRenderer, order reads -1 and layer and colour read empty.
        RunLUA lua = Obj("obj.loadSprite('face.png') r = obj.spriteOrder() .. ' [' .. obj.spriteLayer() .. obj.getSpriteColor() .. ']'");
        Assert.Equal("-1 []", Run(lua));
        Assert.Contains("[self] No sprite attached!", Log);
    }
}
