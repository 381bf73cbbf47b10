/*
 * Checks the game by playing its scene through the player loop. Each test clicks objects by name
 * and plays seconds, then matches lines of Game.Screen or reads component fields directly. The
 * player's state is static, so the tests run one at a time and the constructor reloads the scene
 * before each. A click on a hidden or unknown name still spends a frame with nothing under the
 * mouse.
 */
using System;
using System.IO;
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
    /// <summary>
    /// xUnit makes a new instance for each test, so each starts from a fresh build. Load clears
    /// objects and timers but not the clock, and timers are set relative to it.
    /// </summary>
    public GameTests()
    {
        Game.Load();
    }

    /// <summary>
    /// Splitting makes Assert.Contains match whole lines: "water0 water" fails while the line reads
    /// "water0 water outlined".
    /// </summary>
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
        // A link costs 20: 60 becomes 40 here, then 20 after the second link.
        Assert.Equal("points 40", Screen()[0]);
        Assert.Contains("link water0 -> bigplant0", Screen());
        Assert.Contains("bigplant0 evo00 outlined", Screen());
        // Only the plain line matches, so picking the plant removed water0's outline.
        Assert.Contains("water0 water", Screen());
        Click("bigplant1");
        Assert.Equal("points 20", Screen()[0]);
        Assert.Contains("link bigplant0 -> bigplant1", Screen());
        Assert.Contains("bigplant1 evo00 outlined", Screen());

        // Play rounds to 0.02 s frames, so 5.1 s is 255 frames.
        Player.Play(5.1f);
        Assert.Contains(Screen(), l => l.StartsWith("ship 50 -> bigplant0"));
        Player.Play(5.4f);
        Assert.DoesNotContain(Screen(), l => l.StartsWith("ship 50"));
        Assert.Contains("bigplant0 evo01", Screen());
        // 45 is 50 × 0.9, the evo01 multiplier AddPlant sets, now that the plant shows evo01.
        Assert.Contains(Screen(), l => l.StartsWith("ship 45 -> bigplant1"));
    }

    [Fact]
    public void RefusedLinksLeavePointsAndLinksAsTheyWere()
    {
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        // Output and error both go to the log. The exact check proves that these five clicks
        // printed only the one refusal and that Player.Call logged no script exception.
        Console.SetError(log);
        Click("bigplant0");
        Click("bigplant0");
        Click("bigplant1");
        Click("bigplant0");
        Click("water0");
        Assert.Equal("tried water as second obj" + Environment.NewLine, log.ToString());
        Click("background");
        Click("fern0");
        Click("bigplant1");
        PlantManager pm = Player.FindAll<PlantManager>()[0];
        // 19 is one short of the 20 a link costs, so the click must leave points and links
        // unchanged.
        pm.totalpoints = 19;
        Click("bigplant0");
        Assert.Equal(19, pm.totalpoints);
        Assert.Contains("fern0 evo00 outlined", Screen());
        Assert.Equal(new[] { "link bigplant0 -> bigplant1" }, Screen().Where(l => l.StartsWith("link")));
    }

    [Fact]
    public void ALinkedWaterAndADeadPlantCannotBeSelected()
    {
        Click("water0");
        Click("fern0");
        Click("background");
        Click("water0");
        Assert.Contains("water0 water", Screen());
        // 61 s pass with no link to bigplant0; the exact line then shows it dead and not outlined
        // by the click.
        Player.Play(61);
        Click("bigplant0");
        Assert.Contains("bigplant0 dead", Screen());
    }

    [Fact]
    public void ABackgroundClickClearsTheSelection()
    {
        Click("water0");
        Click("background");
        Assert.Contains("water0 water", Screen());
        Click("bigplant0");
        Assert.Contains("bigplant0 evo00 outlined", Screen());
        Assert.DoesNotContain(Screen(), l => l.StartsWith("link"));
    }

    [Fact]
    public void ALinkedWaterSendsItsAmountEveryPeriod()
    {
        Click("water0");
        Click("bigplant0");
        Player.Play(4.9f);
        Assert.Empty(Player.FindAll<Ship>());
        Player.Play(0.2f);
        // Single also fails if more than one ship exists.
        Ship ship = Player.FindAll<Ship>().Single();
        Assert.Equal(50, ship.waterAmount);
        Assert.Equal(0.5f, ship.transform.localScale.x);
    }

    [Fact]
    public void AShipFliesAtItsSpeedAndGoesOnArrival()
    {
        Click("water0");
        Click("bigplant0");
        Player.Play(5.2f);
        // Checked to three decimals, as float steps do not land exactly on 1.1.
        Assert.Equal(1.1f, Player.FindAll<Ship>().Single().transform.position.x, 3);
        Player.Play(0.3f);
        Assert.Empty(Player.FindAll<Ship>());
    }

    [Fact]
    public void APlantTakesOnlyItsOwnShipsAndPassesThemOnScaled()
    {
        Click("bigplant1");
        Click("fern0");
        Click("background");
        Click("bigplant1");
        Click("bigplant0");
        Click("background");
        Click("water0");
        Click("bigplant1");
        Player.Play(5.9f);
        // Both of bigplant1's links get 50 × 0.8 = 40, the evo00 multiplier.
        Assert.Contains(Screen(), l => l.StartsWith("ship 40 -> fern0"));
        Assert.Contains(Screen(), l => l.StartsWith("ship 40 -> bigplant0"));
        Player.Play(5);
        Assert.Contains(Screen(), l => l.StartsWith("ship 45 -> fern0"));
        Assert.Contains("bigplant0 evo00", Screen());
        Player.Find("bigplant1").GetComponent<Plant>().isDead = true;
        Player.Play(5);
        Assert.Contains(Screen(), l => l.StartsWith("ship 50 -> fern0"));
    }

    [Fact]
    public void APlantDecaysAfterItsGraceThroughTheBandsAndStaysDead()
    {
        Player.Play(5);
        // AddPoints is called directly, without ships, to give each plant its own start.
        Player.Find("fern0").GetComponent<Plant>().AddPoints(10);
        Player.Find("bigplant1").GetComponent<Plant>().AddPoints(110);
        Player.Play(14.9f);
        Assert.Contains("bigplant0 evo00", Screen());
        Player.Play(0.2f);
        Assert.Contains("bigplant0 dieing", Screen());
        Player.Play(30);
        Assert.Contains("bigplant1 evo01", Screen());
        Player.Play(10);
        Assert.Contains("bigplant0 dead", Screen());
        Assert.Contains("fern0 evo00", Screen());
        Player.Play(10);
        Assert.Contains("fern0 dieing", Screen());
        Player.Find("bigplant0").GetComponent<Plant>().AddPoints(500);
        // Screen is read with no frame played, so this checks that AddPoints itself leaves the
        // dead model.
        Assert.Contains("bigplant0 dead", Screen());
    }

    [Fact]
    public void APlantInTheTopBandEarnsAPointATickAndPlaysItsFrames()
    {
        Click("water0");
        Click("bigplant0");
        Player.Play(20);
        Assert.Equal("points 40", Screen()[0]);
        GameObject[] frames = Player.Find("bigplant0").GetComponent<Plant>().animator.GetComponent<Plant0Animator>().frames;
        Assert.True(frames[0].activeSelf);
        Player.Play(5.5f);
        Assert.Equal("points 45", Screen()[0]);
        Assert.DoesNotContain(frames, f => f.activeSelf);
    }

    [Fact]
    public void EarnedPointsRevealPlantsAndTheEndScreenCountsThem()
    {
        Click("water0");
        Click("bigplant0");
        Player.Play(29.9f);
        // Find needs the object active in the hierarchy, so null means lettuce0 is still hidden.
        Assert.Null(Player.Find("lettuce0"));
        Player.Play(0.2f);
        Assert.NotNull(Player.Find("lettuce0"));
        Player.Play(205.8f);
        Assert.DoesNotContain("1 plants live", Screen());
        Player.Play(0.2f);
        // TakeLast(2) gives the end screen's two text lines, which Screen adds last.
        Assert.Equal(new[] { "1 plants live", "14 plants died" }, Screen().TakeLast(2));
    }

    [Fact]
    public void ReplayRebuildsTheScene()
    {
        Click("water0");
        Click("bigplant0");
        Player.Play(31);
        // The replay object sits under the end screen, so the screen is shown by hand to make
        // replay findable and clickable.
        Player.FindAll<PlantManager>()[0].endscreen.SetActive(true);
        // Hovering plays one frame with no button down; the link still standing afterwards shows
        // that no reload happened.
        Player.Hover(Player.Find("replay"));
        Player.Play(0.1f);
        Assert.Contains("link water0 -> bigplant0", Screen());
        Click("replay");
        // The load runs at the end of the click frame, so these 5 frames are the new scene's
        // first: 0.1 s at fifteen degrees a second gives "rotator 1.5". The exact list proves that
        // no link, ship, outline or revealed plant survived.
        Player.Play(0.1f);
        Assert.Equal(new[] { "points 60", "bigplant0 evo00", "bigplant1 evo00", "fern0 evo00", "water0 water", "rotator 1.5" }, Screen());
    }

    [Fact]
    public void TheRotatorTurnsFifteenDegreesASecond()
    {
        Player.Play(2);
        // 2 s is 100 frames of float steps, hence three decimals.
        Assert.Equal(30, Player.FindAll<Rotator>()[0].transform.eulerAngles.x, 3);
    }

    [Fact]
    public void ALinksLineFollowsItsEndsAndKnowsItsPair()
    {
        Click("water0");
        Click("bigplant0");
        GameObject water = Player.Find("water0"), plant = Player.Find("bigplant0"), other = Player.Find("fern0");
        plant.transform.position = new Vector3(3, 1, 0);
        // One 0.02 s frame lets the line take the moved end; index 1 is the second end.
        Player.Play(0.02f);
        Connection link = Player.FindAll<Connection>()[0];
        Assert.Equal(new Vector3(3, 1, 0), link.GetComponent<LineRenderer>().GetPosition(1));
        Assert.True(link.isEqualConnection(water, plant) && link.isEqualConnection(plant, water));
        Assert.False(link.isEqualConnection(water, other) || link.isEqualConnection(other, plant));
        Assert.True(link.containsThis(water) && link.containsThis(plant));
        Assert.False(link.containsThis(other));
    }
}
