using FivePebbles;
using Xunit;

public class PluginTests
{
    [Fact]
    public void EnabledPluginRegistersItsOptionsUnderItsModId()
    {
        _ = Host.Plugin;
        Assert.NotNull(Plugin.OptionInterface);
        Assert.Same(Plugin.OptionInterface, MachineConnector.GetRegisteredOI("fivepebblles"));
    }
}
