/*
 * Checks what the plugin does once Host has enabled it: its options registered with
 * MachineConnector and laid out in the menu, rocks turned into pebbles at the set chance, the
 * craft of an orange with another held pebble, and pebbles written to save text and parsed back
 * through their Fisobs entry, sandbox unlocks included. Each test touches Host.Plugin first, so
 * the plugin is enabled before anything else runs.
 */
using System.Linq;
using FivePebbles;
using Menu.Remix.MixedUI;
using Xunit;

public class PluginTests
{
    [Fact]
    public void EnabledPluginRegistersItsOptionsUnderItsModId()
    {
        _ = Host.Plugin;
        Assert.NotNull(Plugin.OptionInterface);
        // The options must be found under exactly this id string, and the same instance the plugin
        // exposes.
        Assert.Same(Plugin.OptionInterface, MachineConnector.GetRegisteredOI("fivepebblles"));
    }

    [Fact]
    public void OptionsBuildOneTabWithTheSliderAndLabelledCheckboxes()
    {
        _ = Host.Plugin;
        var options = MachineConnector.GetRegisteredOI("fivepebblles");
        // Tabs is only filled by Initialize, so it is called before the layout is read.
        options.Initialize();

        var items = Assert.Single(options.Tabs, tab => tab.name == "Options").items;
        var slider = items.OfType<OpSlider>().Single();
        Assert.Same(ModOptions.PebbleChance, slider.cfgEntry);
        Assert.Equal(100, slider.max);
        var checkBoxes = items.OfType<OpCheckBox>().ToList();
        // Check boxes must come in this order, colored rocks mode before rainbow mode, and each
        // must be followed at once in the item list by the label with its text.
        Assert.Equal(new ConfigurableBase[] { ModOptions.DisableFuse, ModOptions.RainbowMode }, checkBoxes.Select(box => box.cfgEntry));
        Assert.Equal(new[] { "Colored Rocks Mode", "Rainbow Mode" }, checkBoxes.Select(box => ((OpLabel)items[items.IndexOf(box) + 1]).text));
    }

    [Theory]
    [InlineData(100, true)]
    [InlineData(0, false)]
    public void RocksTurnIntoPebblesAtTheSpawnRate(int chance, bool replaced)
    {
        // A chance of 100 must replace the rock on one room update and a chance of 0 must leave
        // it.
        var room = Host.NewRoom();
        var rock = Host.Abstract(room, AbstractPhysicalObject.AbstractObjectType.Rock, 3, 4);
        room.abstractRoom.AddEntity(rock);
        rock.Realize();
        rock.realizedObject.PlaceInRoom(room);
        ModOptions.PebbleChance.Value = chance;
        try
        {
            room.Update();
        }
        finally
        {
            // The chance goes back to 25 for later tests, whatever this test asserts.
            ModOptions.PebbleChance.Value = 25;
        }

        Assert.Equal(replaced, rock.realizedObject.slatedForDeletion);
        var pebbles = room.updateList.OfType<FivePebbles.FivePebbles>().ToList();
        Assert.Equal(replaced ? 1 : 0, pebbles.Count);
        // The pebble takes the rock's position.
        if (replaced) Assert.Equal(rock.realizedObject.firstChunk.pos, pebbles[0].firstChunk.pos);
        // The room keeps the pebble in the rock's place when it is left and visited again.
        Assert.Equal(replaced ? pebbles[0].abstractPhysicalObject : rock, Assert.Single(room.abstractRoom.entities));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void HoldingAnOrangeAndAnotherPebbleWithUpLightsTheOrange(int orangeHand)
    {
        var room = Host.NewRoom();
        var player = Host.NewPlayer(room, 1, 5);
        var orange = Host.NewPebble(room, 0.59f);
        // Up is held, and the orange goes in either hand across the two cases, so the craft works
        // with both grasp orders.
        player.input[0].y = 1;
        player.grasps[orangeHand] = new Creature.Grasp(player, orange);
        player.grasps[1 - orangeHand] = new Creature.Grasp(player, Host.NewPebble(room, 0.99f));

        // At 85 crafting is still allowed and the orange's fuse is not yet 2; at 86 the check
        // returns false, sets the fuse to 2 and resets the counter to 0.
        player.swallowAndRegurgitateCounter = 85;
        Assert.True(player.GraspsCanBeCrafted());
        Assert.NotEqual(2, orange.getData().fuse);
        player.swallowAndRegurgitateCounter = 86;
        Assert.False(player.GraspsCanBeCrafted());
        Assert.Equal(2, orange.getData().fuse);
        Assert.Equal(0, player.swallowAndRegurgitateCounter);

        // With a yellow pebble in place of the orange nothing is crafted: the check still returns
        // false, but the counter stays at 86.
        player.grasps[orangeHand] = new Creature.Grasp(player, Host.NewPebble(room, 0.39f));
        player.swallowAndRegurgitateCounter = 86;
        Assert.False(player.GraspsCanBeCrafted());
        Assert.Equal(86, player.swallowAndRegurgitateCounter);
    }

    [Fact]
    public void SavedPebblesLoadBackAndUnlocksGiveTheirIconColour()
    {
        var room = Host.NewRoom();
        // Every field is set away from what a fresh pebble has, so the round trip through ToString
        // and AbstractPhysicalObjectFromString proves each one is written and read back.
        var saved = new FivePebblesAbstract(room.world, new WorldCoordinate(0, 2, 3, 0), room.game.GetNewID()) { hue = 0.42f, saturation = 0.7f, scaleX = 1.5f, scaleY = 0.5f, damage = 3f };
        var loaded = (FivePebblesAbstract)SaveState.AbstractPhysicalObjectFromString(room.world, saved.ToString());
        Assert.Equal((saved.ID, saved.pos, saved.hue, saved.saturation, saved.scaleX, saved.scaleY, saved.damage),
            (loaded.ID, loaded.pos, loaded.hue, loaded.saturation, loaded.scaleX, loaded.scaleY, loaded.damage));

        var fisob = Fisobs.Core.Content.fisobs["FivePebbles"];
        // Data with only two fields is not read field by field: all five come out as hue 0,
        // saturation 1, both scales 1 and damage 0, not 0.5 and 0.2.
        var shortData = (FivePebblesAbstract)fisob.Parse(room.world, new Fisobs.Core.EntitySaveData(fisob.Type, saved.ID, saved.pos, "0.5;0.2"), null);
        Assert.Equal((0f, 1f, 1f, 1f, 0f), (shortData.hue, shortData.saturation, shortData.scaleX, shortData.scaleY, shortData.damage));

        // Each of the five unlocks, parsed from empty data and drawn, must give a rock colour
        // equal to the colour its icon reports.
        Assert.Equal(5, fisob.SandboxUnlocks.Count);
        foreach (var unlock in fisob.SandboxUnlocks)
        {
            var apo = fisob.Parse(room.world, new Fisobs.Core.EntitySaveData(fisob.Type, room.game.GetNewID(), saved.pos, ""), unlock);
            apo.Realize();
            var pebble = (FivePebbles.FivePebbles)apo.realizedObject;
            Host.Draw(room, pebble);
            Assert.Equal(pebble.rockColor, fisob.Icon.SpriteColor(fisob.Icon.Data(apo)));
        }
    }
}
