using UnityEngine;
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
        Assert.Equal(new Vector3(1, 3, 1), copy.transform.position);
    }
}
