// Stand-in for Remix, the game's mod options menu: an options interface binds its configurables
// and lays out its tabs of elements, and MachineConnector keeps each mod's options under its id,
// where the menu looks them up. Nothing is drawn.
using System.Collections.Generic;
using Menu.Remix.MixedUI;
using UnityEngine;

/// <summary>
/// This stub drops acceptable and autoTab, which Remix keeps on the info.
/// </summary>
public class ConfigurableInfo(string description, object acceptable = null, string autoTab = "", params object[] tags)
{
    public string description = description;
    public object[] Tags = tags;
}

public abstract class ConfigurableBase(string key)
{
    public string key = key;
}

public class Configurable<T>(string key, T defaultValue, ConfigurableInfo info) : ConfigurableBase(key)
{
    public T Value = defaultValue;
    public ConfigurableInfo info = info;
}

public class OptionInterface
{
    public ConfigHolder config = new();
    public OpTab[] Tabs;

    public virtual void Initialize() { }

    public virtual void Update() { }

    public class ConfigHolder
    {
        public Configurable<T> Bind<T>(string key, T defaultValue, ConfigurableInfo info = null) => new(key, defaultValue, info);
    }
}

public static class MachineConnector
{
    private static readonly Dictionary<string, OptionInterface> registeredOIs = new();

    public static void SetRegisteredOI(string modID, OptionInterface oi) => registeredOIs[modID] = oi;

    public static OptionInterface GetRegisteredOI(string modID) => registeredOIs.TryGetValue(modID, out var oi) ? oi : null;
}

namespace Menu.Remix.MixedUI
{
    public class UIelement(Vector2 pos)
    {
        public Vector2 pos = pos;
        public string description = "";
    }

    public class UIconfig(ConfigurableBase cfgEntry, Vector2 pos) : UIelement(pos)
    {
        public ConfigurableBase cfgEntry = cfgEntry;
    }

    public class OpLabel(float x, float y, string text) : UIelement(new Vector2(x, y))
    {
        public string text = text;
    }

    public class OpCheckBox(Configurable<bool> config, Vector2 pos) : UIconfig(config, pos);

    public class OpSlider(Configurable<int> config, Vector2 pos, int length) : UIconfig(config, pos)
    {
        public int length = length;
        public int max;
        public bool hideLabel;
    }

    public class OpFloatSlider(Configurable<float> config, Vector2 pos, int length, byte decimalNum, bool vertical) : UIconfig(config, pos)
    {
        public bool hideLabel;
    }

    public class OpComboBox(Configurable<string> config, Vector2 pos, float width, List<ListItem> list) : UIconfig(config, pos);

    public struct ListItem;

    public class OpTab(OptionInterface owner, string name)
    {
        public string name = name;
        public List<UIelement> items = new();

        public void AddItems(params UIelement[] elements) => items.AddRange(elements);
    }
}
