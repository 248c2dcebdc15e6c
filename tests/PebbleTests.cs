/*
 * Checks one pebble at a time in Host's rooms: the palette each hue gives, the sprite picked from
 * the object's ID, rainbow mode, which hits and landings light the fuse, and that colored rocks
 * mode fires nothing. ModOptions values are static and shared by every test, so a test that
 * switches an option sets it back in finally.
 */
using System.Linq;
using FivePebbles;
using RWCustom;
using UnityEngine;
using Xunit;

public class PebbleTests
{
    [Fact]
    public void PaletteGivesEachHueBandItsColourAndDarkness()
    {
        var room = Host.NewRoom();
        var orange = Color.Lerp(Color.yellow, Color.red, 0.5f);
        // Each hue is paired with its expected colour, and every one must also give a darkness of
        // 0.95, to within 0.001.
        var expected = new[] { (0.19f, Color.blue), (0.39f, Color.yellow), (0.59f, orange), (0.79f, Color.green), (0.99f, Color.red) };
        foreach (var (hue, colour) in expected)
        {
            var pebble = Host.NewPebble(room, hue);
            Assert.Equal(colour, pebble.rockColor);
            Assert.Equal(0.95f, pebble.darkness, 0.001f);
        }
    }

    [Fact]
    public void SpriteFollowsTheIdAndLeavesRandomAsItWas()
    {
        var room = Host.NewRoom();
        var first = Host.NewPebble(room, 0.5f);
        // The twin shares the first pebble's position and ID but is a separate object, so equal
        // sprite names show that the ID picks the sprite.
        var twin = new FivePebblesAbstract(room.world, first.abstractPhysicalObject.pos, first.abstractPhysicalObject.ID);
        twin.Realize();
        // Seeding 3 and reading the next value with and without the twin's drawing in between
        // shows the drawing leaves Random's sequence where it was.
        Random.InitState(3);
        var expected = Random.value;
        Random.InitState(3);
        var twinSprites = Host.Draw(room, twin.realizedObject as FivePebbles.FivePebbles).sprites;
        Assert.Equal(expected, Random.value);
        Assert.Equal(Host.Draw(room, first).sprites[0].elementName, twinSprites[0].elementName);
    }

    [Fact]
    public void RainbowModeRecoloursTheSprites()
    {
        var room = Host.NewRoom();
        var pebble = Host.NewPebble(room, 0.19f);
        ModOptions.RainbowMode.Value = true;
        try
        {
            var sprites = Host.Draw(room, pebble).sprites;
            Assert.NotEqual(pebble.color, sprites[0].color);
            Assert.NotEqual(sprites[0].color, sprites[1].color);
        }
        finally
        {
            ModOptions.RainbowMode.Value = false;
        }
    }

    [Fact]
    public void HitsAndHardFirstLandingsLightTheFuse()
    {
        var room = Host.NewRoom();
        var creature = Host.NewCreature(room, 9, 5);
        var missed = Host.NewPebble(room, 0.99f);
        room.Update();
        // A collision with no object is not a hit: it returns false and the fuse stays below zero,
        // unlit.
        Assert.False(missed.HitSomething(new SharedPhysics.CollisionResult(null, null), false));
        Assert.True(missed.getData().fuse < 0);

        var hit = Host.NewPebble(room, 0.99f);
        Host.Hit(hit, creature);
        Assert.True(hit.getData().fuse > 0);

        // Each case is speed, first contact and expected result: a first landing at 14 lights the
        // fuse, one at 13 does not, and a later landing at 20 does not either.
        foreach (var (speed, firstContact, lit) in new[] { (14f, true, true), (13f, true, false), (20f, false, false) })
        {
            var landed = Host.NewPebble(room, 0.99f);
            room.Update();
            // Random is seeded before each landing as Host.Hit seeds it before a hit, so the cases
            // draw the same numbers.
            Random.InitState(1);
            landed.TerrainImpact(0, new IntVector2(0, -1), speed, firstContact);
            Assert.Equal(lit, landed.getData().fuse > 0);
        }
    }

    [Fact]
    public void ColoredRocksModeFiresNothing()
    {
        var room = Host.NewRoom();
        var pebble = Host.NewPebble(room, 0.99f);
        ModOptions.DisableFuse.Value = true;
        try
        {
            Host.Hit(pebble, Host.NewCreature(room, 9, 5));
            // A hundred updates give any effect time to fire; with the option on, none may.
            Host.UpdateUntilGone(pebble, 100);
        }
        finally
        {
            ModOptions.DisableFuse.Value = false;
        }
        Assert.False(pebble.slatedForDeletion);
        Assert.Empty(room.updateList.OfType<Explosion>());
    }
}
