using System.Linq;
using Smoke;
using UnityEngine;
using Xunit;

public class EffectTests
{
    // A pebble that has not updated yet has no spent timer, so it takes no fuse.
    private static void Fire(FivePebbles.FivePebbles pebble, Creature target)
    {
        pebble.room.Update();
        Random.InitState(1);
        Assert.True(pebble.HitSomething(new SharedPhysics.CollisionResult(target, target.mainBodyChunk), false));
    }

    [Fact]
    public void GreenPuffsPoisonCreaturesInReachAndAreDrawnGreen()
    {
        var room = Host.NewRoom();
        var near = Host.NewCreature(room, 5, 5);
        var far = Host.NewCreature(room, 100, 100);
        var pebble = Host.NewPebble(room, 0.79f);
        Fire(pebble, near);
        for (int i = 0; i < 300 && !near.dead; i++) room.Update();

        Assert.True(near.dead);
        Assert.False(far.dead);
        var segment = room.updateList.OfType<BlackHaze.BlackHazeSegment>().First();
        Assert.True(segment.MyColor(0f).g > segment.MyColor(0f).r);
        var puff = Host.Draw(room, room.updateList.OfType<BlackHaze.BigBlackHaze>().First()).sprites[0];
        Assert.True(puff.color.g > puff.color.r);

        var plain = new BlackHaze(room, new Vector2(100f, 100f));
        plain.EmitBigSmoke(0.3f);
        plain.EmitSmoke(Vector2.zero, 0.3f);
        var plainSprite = Host.Draw(room, room.updateList.OfType<BlackHaze.BigBlackHaze>().Last()).sprites[0];
        Assert.Equal(plainSprite.color.r, plainSprite.color.g);
        var plainSegment = room.updateList.OfType<BlackHaze.BlackHazeSegment>().Last();
        Assert.Equal(plainSegment.MyColor(0f).r, plainSegment.MyColor(0f).g);
    }
}
