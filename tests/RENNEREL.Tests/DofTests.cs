using RENNEREL.Phone;
using Xunit;

namespace RENNEREL.Tests;

public class DofTests
{
    [Fact]
    public async Task AnalysisButtonsShowHandCountsOnTheModelPage()
    {
        var host = Host.Start();
        await host.CurrentPage.Navigation.PushAsync(new OpenModel());
        await host.Settle();
        // model 1: truss, 2·10 node DOFs − 13 bars − 7 support links, statically determinate
        Assert.Equal(new[] { "体系计算自由度=0", "体系多余约束数=0", "体系几何不变" }, await Analyse(host));
        // model 3: truss, 2·8 − 13 − 3 = 0 but instantaneously variable, so one constraint is redundant
        await host.Tap("下一个");
        await host.Tap("下一个");
        Assert.Equal(new[] { "体系计算自由度=0", "体系多余约束数=1", "体系几何可变" }, await Analyse(host));
        // model 6: two fixed members joined by a hinge, 2 redundant constraints
        for (int i = 0; i < 3; i++) await host.Tap("下一个");
        Assert.Contains("模型展示6/56", host.Screen());
        Assert.Equal(new[] { "体系计算自由度=-2", "体系多余约束数=2", "体系几何不变" }, await Analyse(host));
    }

    static async Task<string[]> Analyse(Host host)
    {
        host.Dialogs.Clear();
        await host.Tap("计算自由度");
        await host.Tap("多余约束数");
        await host.Tap("可变/不可变");
        return host.Dialogs.Select(d => d.Split('|')[1]).ToArray();
    }
}
