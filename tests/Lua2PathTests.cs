/*
 * Tests waypoint-following scripts. Each test saves a level made of Waypoint objects plus one
 * Walker carrying a Follower block, plays it for a set number of frames, and then checks the
 * walker's position, heading and Lua follower queries. Point and Walker build the level entries as
 * anonymous objects whose property names must match the level's saved fields. Find fetches a
 * spawned object's RunLUA from under the "Objects" parent.
 */
using UnityEngine;
using Xunit;

public class Lua2PathTests : Lua2bTest
{
    /// <summary>
    /// Each waypoint is named "P&lt;path&gt;_&lt;point&gt;". maxWait is always -1, minWait defaults
    /// to -1, and a null fwd becomes an empty endPathsFwd array.
    /// </summary>
    static object Point(int path, int point, Vector3 pos, float minWait = -1, string arrive = "", bool junction = false, int[] fwd = null) =>
        LevelObj("P" + path + "_" + point, pos, "Waypoint", new
        {
            Waypoint = new { pathNo = path, pointNo = point, isActive = true, minWait, maxWait = -1f, isJunction = junction, endPathsFwd = fwd ?? new int[0], arriveScript = arrive }
        });

    /// <summary>
    /// RunScript is set only when a script is given, so a walker without one runs no Lua.
    /// </summary>
    static object Walker(Vector3 pos, int path, int point, float speed, string script = "") =>
        LevelObj("Walker", pos, "Untagged", new { Script = script, RunScript = script != "", Follower = new { isActive = true, pathNo = path, currPoint = point, moveSpd = speed } });

    static RunLUA Find(string name) => GameObject.Find("Objects/" + name).GetComponent<RunLUA>();

    [Fact]
    public void AFollowerWalksItsPathWaitsAndRunsTheArriveScript()
    {
        // The walker starts at point 0 with speed 0.5. Point 1 waits 0.1 and runs an arrive script
        // that records the current point and the wait time.
        SaveLevel("path",
            LevelObj("PlayerStartPosition", new Vector3(0, 0, -20)),
            Point(1, 0, Vector3.zero),
            Point(1, 1, new Vector3(4, 0, 0), 0.1f, "arrivedAt = obj.followerCurrPoint() waited = obj.followerWaitTime()"),
            Point(1, 2, new Vector3(4, 0, 4)),
            Walker(Vector3.zero, 1, 0, 0.5f));
        Play("path", 10);
        RunLUA walker = Find("Walker");
        Assert.Equal(new Vector3(4, 0, 0), walker.transform.position);
        // A yaw of 90 degrees means the walker turned to face +x while heading from the origin to
        // (4,0,0).
        Assert.Equal(90f, walker.transform.eulerAngles.y, 2);
        Assert.Equal("1", walker.CheckVariable("arrivedAt"));
        Assert.Equal(0.1, double.Parse(walker.CheckVariable("waited")), 5);
        EngineLoop.RunFrames(3);
        // Three frames later it is still at point 1, held there by the 0.1 wait.
        Assert.Equal(new Vector3(4, 0, 0), walker.transform.position);
        EngineLoop.RunFrames(12);
        Assert.Equal(new Vector3(4, 0, 4), walker.transform.position);
        Assert.Equal(0f, Mathf.DeltaAngle(0, walker.transform.eulerAngles.y), 2);
        // After the last point (index 2), followerCurrPoint reads 3, one past the final index.
        Assert.Equal("3", walker.CheckVariable("obj.followerCurrPoint()"));
    }

    [Fact]
    public void AJunctionSendsTheFollowerOntoTheNextPath()
    {
        // Point 1 of path 1 is a junction whose endPathsFwd lists path 2. The walker therefore
        // continues onto path 2 and finishes at its last point, (2,0,6).
        SaveLevel("junction",
            Point(1, 0, Vector3.zero), Point(1, 1, new Vector3(2, 0, 0), junction: true, fwd: new[] { 2 }),
            Point(2, 0, new Vector3(2, 0, 3)), Point(2, 1, new Vector3(2, 0, 6)),
            Walker(Vector3.zero, 1, 0, 1));
        Play("junction", 12);
        RunLUA walker = Find("Walker");
        Assert.Equal(new Vector3(2, 0, 6), walker.transform.position);
        Assert.Equal("2", walker.CheckVariable("obj.followerCurrPath()"));
    }

    [Fact]
    public void ScriptJoinsOtherPathsWarpsAndStops()
    {
        SaveLevel("join",
            Point(1, 0, new Vector3(-1, 0, 0)), Point(2, 0, new Vector3(3, 0, 0)), Point(3, 5, new Vector3(20, 0, 0)),
            Walker(Vector3.zero, 1, 0, 1, "obj.followerMoveSpd(0) obj.followerJoinNearest() near = obj.followerCurrPath() .. ',' .. obj.followerCurrPoint()"));
        Play("join", 2);
        RunLUA walker = Find("Walker");
        Assert.Equal("2,0", walker.CheckVariable("near"));
        Assert.Equal(Vector3.zero, walker.transform.position);
        // Warping puts the walker on path 2's point at x=3. Joining the furthest path then picks
        // path 3, point 5 at x=20. With speed 1, five frames later it stands at x=8 on the way
        // there.
        Rerun(walker, "obj.followerWarpPoint() obj.followerJoinFurthest() far = obj.followerCurrPath() .. ',' .. obj.followerCurrPoint() obj.followerMoveSpd(1)", 5);
        Assert.Equal("3,5", walker.CheckVariable("far"));
        Assert.Equal(new Vector3(8, 0, 0), walker.transform.position);
        // After followerStop, three more frames leave the position unchanged.
        Rerun(walker, "obj.followerStop()", 3);
        Assert.Equal(new Vector3(8, 0, 0), walker.transform.position);
    }

    [Theory]
    [InlineData(false, 1, 0)]
    [InlineData(true, 0, 1)]
    public void ARandomFollowerSkipsItsCurrentPoint(bool random, float x, float z)
    {
        // Both points are on path 1 and the walker begins at point 0, (10,0,0). Without random it
        // walks toward x=10; with random it skips its current point and heads for (0,0,5) instead.
        SaveLevel("random", Point(1, 0, new Vector3(10, 0, 0)), Point(1, 1, new Vector3(0, 0, 5)),
            Walker(Vector3.zero, 1, 0, 1, "obj.followRandomPath(" + random.ToString().ToLower() + ") r = obj.followerRandomPath()"));
        Play("random", 2);
        RunLUA walker = Find("Walker");
        Assert.Equal(random.ToString().ToLower(), walker.CheckVariable("tostring(r)"));
        Assert.Equal(new Vector3(x, 0, z), walker.transform.position);
    }
}
