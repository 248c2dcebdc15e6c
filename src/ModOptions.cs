/*
 * Builds the Remix options menu. The constructor binds the spawn chance, colored-rocks and rainbow
 * settings into static configurables that other code reads, such as RainbowMode in
 * FivePebbles.DrawSprites. Initialize lays these out on a single Options tab. Each Add helper
 * builds one control at the given coordinates and adds it to a tab, so Tabs must be set before any
 * helper is called.
 */
using System.Collections.Generic;
using BepInEx.Logging;
using Menu.Remix;
using Menu.Remix.MixedUI;
using UnityEngine;

namespace FivePebbles;

public class ModOptions : OptionInterface
{
    private readonly ManualLogSource Logger;
    public readonly Configurable<bool> testOption;
    public static Configurable<int> PebbleChance;
    public static Configurable<bool> DisableFuse;
    public static Configurable<bool> RainbowMode;

    public ModOptions(Plugin modInstance, ManualLogSource loggerSource)
    {
        Logger = loggerSource;
        // The statics are reassigned on each construction. The last ConfigurableInfo argument is
        // the tag that AddCheckbox shows as the label text, such as Colored Rocks Mode.
        PebbleChance = config.Bind("PebbleChance", 25, new ConfigurableInfo("The Percentage Chance one of the Five Pebbles will replace a rock", null, "", "Pebble Spawn Rate"));
        DisableFuse = config.Bind("DisableFuse", false, new ConfigurableInfo("To simply make your world a little more colorful (no Five Pebbles effects)", null, "", "Colored Rocks Mode"));
        RainbowMode = config.Bind("RainbowMode", false, new ConfigurableInfo("Visually change all Five Pebbles to be rainbow colored.", null, "", "Rainbow Mode"));
        testOption = config.Bind("test", false);
    }

    public override void Initialize()
    {
        var opTab = new OpTab(this, "Options");
        Tabs = new[]
        {
                opTab
            };

        // Pebble Chance
        AddSlider(PebbleChance, 100f, 520f, 400, 100);
        // The end labels sit beside the slider, which starts at x 100, is 400 pixels wide and has
        // a max of 100.
        AddLabel(75f, 525f, "0%");
        AddLabel(515f, 525f, "100%");

        AddLabel(240f, 500f, "Pebble Spawn Rate");

        // Disable Fuse
        AddCheckbox(DisableFuse, 100f, 460f);

        // Rainbow Mode
        AddCheckbox(RainbowMode, 100f, 420f);
    }
    private void AddLabel(float x, float y, string message, int tab = 0)
    {
        var opLabel = new OpLabel(x, y, message);
        Tabs[tab].AddItems(opLabel);
    }

    private void AddCheckbox(Configurable<bool> optionText, float x, float y, int tab = 0)
    {
        var opCheckBox = new OpCheckBox(optionText, new Vector2(x, y))
        {
            description = optionText.info.description
        };
        // The label text is the first tag from the binding's ConfigurableInfo, placed 40 pixels
        // right of the box and sharing its tooltip description.
        var opLabel = new OpLabel(x + 40f, y + 2f, optionText.info.Tags[0] as string)
        {
            description = optionText.info.description
        };
        Tabs[tab].AddItems(opCheckBox, opLabel);
    }

    /// <summary>
    /// max sets the slider's upper value; PebbleChance passes 100 to match its percentage meaning.
    /// </summary>
    private void AddSlider(Configurable<int> optionText, float x, float y, int width, int max, bool hideLabel = false, int tab = 0)
    {
        var opSlider = new OpSlider(optionText, new Vector2(x, y), width)
        {
            max = max,
            hideLabel = hideLabel
        };
        Tabs[tab].AddItems(opSlider);
    }

    private void AddFloatSlider(Configurable<float> optionText, float x, float y, int width, byte deciPlace, bool vertical, bool hideLabel = false, int tab = 0)
    {
        var opFloatSlider = new OpFloatSlider(optionText, new Vector2(x, y), width, deciPlace, vertical)
        {
            hideLabel = hideLabel
        };
        Tabs[tab].AddItems(opFloatSlider);
    }

    private void AddComboBox(Configurable<string> optionText, float x, float y, float width, List<ListItem> listItems, int tab = 0)
    {
        var opComboBox = new OpComboBox(optionText, new Vector2(x, y), width, listItems);
        Tabs[tab].AddItems(opComboBox);
    }

    public override void Update()
    {

    }
}
