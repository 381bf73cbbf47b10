using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads the example's scene and plays it through the stand-in's loop, which is one a
/// process, so the tests run one at a time.
/// </summary>
public class GameTests
{
    public GameTests()
    {
        Game.Load();
    }

    static string[] Screen() => Game.Screen().Split('\n');

    static void Click(string name)
    {
        Player.Click(Player.Find(name));
    }

    [Fact]
    public void ALinkCostsTwentyPointsAndItsShipsWaterThePlant()
    {
        Click("water0");
        Assert.Contains("water0 water outlined", Screen());
        Click("bigplant0");
        Assert.Equal("points 40", Screen()[0]);
        Assert.Contains("link water0 -> bigplant0", Screen());
        Assert.Contains("bigplant0 evo00 outlined", Screen());
        Assert.Contains("water0 water", Screen());
        Click("bigplant1");
        Assert.Equal("points 20", Screen()[0]);
        Assert.Contains("link bigplant0 -> bigplant1", Screen());
        Assert.Contains("bigplant1 evo00 outlined", Screen());

        Player.Play(5.1f);
        Assert.Contains(Screen(), l => l.StartsWith("ship 50 -> bigplant0"));
        Player.Play(5.4f);
        Assert.DoesNotContain(Screen(), l => l.StartsWith("ship 50"));
        Assert.Contains("bigplant0 evo01", Screen());
        Assert.Contains(Screen(), l => l.StartsWith("ship 45 -> bigplant1"));
    }
}
