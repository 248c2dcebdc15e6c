/*
 * Each test lights a pebble of one hue with Host.Hit, updates the room, then checks what its
 * update list and abstract room hold. The effect is chosen only by hue: 0.99 explodes, 0.79
 * poisons, 0.39 glows then pops, 0.19 moves its thrower and 0.59 lends uses. PebbleTests checks
 * that these hues give red, green, yellow, blue and orange.
 */
using System.Linq;
using FivePebbles;
using Smoke;
using UnityEngine;
using Xunit;

public class EffectTests
{
    [Fact]
    public void RedExplodesAtThePebbleAndIsUsedUp()
    {
        var room = Host.NewRoom();
        var pebble = Host.NewPebble(room, 0.99f);
        Host.Hit(pebble, Host.NewCreature(room, 9, 5));
        Host.UpdateUntilGone(pebble);

        Assert.True(pebble.slatedForDeletion);
        // The abstract room ends empty, so a used-up pebble leaves its abstract room too, not only
        // the update list.
        Assert.Empty(room.abstractRoom.entities);
        // Single also proves exactly one explosion was made, and it sits where the pebble was.
        Assert.Equal(pebble.firstChunk.pos, room.updateList.OfType<Explosion>().Single().pos);
    }

    [Fact]
    public void GreenPuffsPoisonCreaturesInReachAndAreDrawnGreen()
    {
        var room = Host.NewRoom();
        var near = Host.NewCreature(room, 5, 5);
        var far = Host.NewCreature(room, 100, 100);
        var pebble = Host.NewPebble(room, 0.79f);
        Host.Hit(pebble, near);
        // Updates stop once the near creature dies, with 300 as the limit, so poison that never
        // acts fails the test instead of looping.
        for (int i = 0; i < 300 && !near.dead; i++) room.Update();

        Assert.True(near.dead);
        // The creature at 100, 100 stays alive, so the poison has a limited reach rather than
        // covering the room.
        Assert.False(far.dead);
        var segment = room.updateList.OfType<BlackHaze.BlackHazeSegment>().First();
        // The green tint is checked twice, as green above red in a haze segment's colour and in
        // the first sprite of a drawn puff.
        Assert.True(segment.MyColor(0f).g > segment.MyColor(0f).r);
        var puff = Host.Draw(room, room.updateList.OfType<BlackHaze.BigBlackHaze>().First()).sprites[0];
        Assert.True(puff.color.g > puff.color.r);

        // A haze built directly, with no pebble behind it, is the control: its puff and segment
        // have red equal to green, so only pebble smoke is tinted.
        var plain = new BlackHaze(room, new Vector2(100f, 100f));
        plain.EmitBigSmoke(0.3f);
        plain.EmitSmoke(Vector2.zero, 0.3f);
        // Last picks the puff and segment this plain haze just emitted, since the pebble's came
        // earlier in the update list.
        var plainPuff = Host.Draw(room, room.updateList.OfType<BlackHaze.BigBlackHaze>().Last()).sprites[0];
        Assert.Equal(plainPuff.color.r, plainPuff.color.g);
        var plainSegment = room.updateList.OfType<BlackHaze.BlackHazeSegment>().Last();
        Assert.Equal(plainSegment.MyColor(0f).r, plainSegment.MyColor(0f).g);
    }

    [Fact]
    public void YellowGlowsThenPopsAndIsUsedUp()
    {
        var room = Host.NewRoom();
        var pebble = Host.NewPebble(room, 0.39f);
        Host.Hit(pebble, Host.NewCreature(room, 9, 5));
        // After 100 updates the pebble is still glowing: one light is tied to it and no shock wave
        // exists yet.
        for (int i = 0; i < 100; i++) room.Update();
        var light = room.updateList.OfType<LightSource>().Single();
        Assert.Equal(pebble, light.tiedToObject);
        Assert.Empty(room.updateList.OfType<ShockWave>());

        Host.UpdateUntilGone(pebble);
        Assert.True(pebble.slatedForDeletion);
        Assert.True(light.slatedForDeletion);
        Assert.Single(room.updateList.OfType<ShockWave>());
        // The pop adds one shock wave and exactly ten water drips, and it deletes the light as
        // well as the pebble.
        Assert.Equal(10, room.updateList.OfType<WaterDrip>().Count());
    }

    [Fact]
    public void BlueMovesItsThrowerOntoItselfOnce()
    {
        var room = Host.NewRoom();
        var player = Host.NewPlayer(room, 1, 5);
        var pebble = Host.NewPebble(room, 0.19f);
        // thrownBy is set by hand so the blue effect has a thrower to move.
        pebble.thrownBy = player;
        Host.Hit(pebble, Host.NewCreature(room, 9, 5));
        for (int i = 0; i < 10 && player.mainBodyChunk.pos != pebble.firstChunk.pos; i++) room.Update();
        Assert.Equal(pebble.firstChunk.pos, player.mainBodyChunk.pos);

        // The player is moved away and the pebble run until used up; the player staying at zero
        // shows the move happens only once.
        player.mainBodyChunk.pos = Vector2.zero;
        Host.UpdateUntilGone(pebble);
        Assert.True(pebble.slatedForDeletion);
        Assert.Equal(Vector2.zero, player.mainBodyChunk.pos);
    }

    [Fact]
    public void OrangeGivesANearbyPebbleUsesSoItFiresAgain()
    {
        var room = Host.NewRoom();
        var orange = Host.NewPebble(room, 0.59f);
        // The red pebble is placed one unit from the orange, at 6, 5, so that the orange can reach
        // it.
        var red = Host.NewPebble(room, 0.99f, 6, 5);
        var creature = Host.NewCreature(room, 9, 5);
        Host.Hit(orange, creature);
        Host.UpdateUntilGone(orange);
        Assert.True(orange.slatedForDeletion);
        Assert.True(red.getData().usage >= 1);
        // Only the red pebble's abstract object is left in the room, so the orange removed itself
        // but not the pebble it fed.
        Assert.Equal(red.abstractPhysicalObject, Assert.Single(room.abstractRoom.entities));

        Host.Hit(red, creature);
        room.Update();
        // With the extra use the red pebble survives its first explosion, and a second hit then
        // adds a second one.
        Assert.False(red.slatedForDeletion);
        Assert.Single(room.updateList.OfType<Explosion>());
        Host.Hit(red, creature);
        room.Update();
        Assert.Equal(2, room.updateList.OfType<Explosion>().Count());
    }
}
