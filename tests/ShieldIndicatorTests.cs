/*
 * Drives ShieldIndicator frame by frame through Time.Advance and reads its children named
 * ParrySense_ plus shield, outline, cross or timer. Each test first calls World.Settings, then
 * builds an enemy and a player and attaches a bar with Init. It then checks which parts are
 * active, along with their colours, sprite, size and timer text. The log test captures standard
 * output to count verdict lines.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Valheim_ParrySense;
using Xunit;

public class ShieldIndicatorTests
{
    /// <summary>
    /// Init is called only after AddComponent has returned, so after any Awake of the indicator.
    /// </summary>
    static ShieldIndicator Bar(Character enemy)
    {
        ShieldIndicator indicator = new GameObject("Bar").AddComponent<ShieldIndicator>();
        indicator.Init(enemy);
        return indicator;
    }

    /// <summary>
    /// A part that does not exist makes Find return null, and the GetComponent call then throws.
    /// </summary>
    static T Part<T>(ShieldIndicator indicator, string name) where T : Component
    {
        return indicator.transform.Find("ParrySense_" + name).GetComponent<T>();
    }

    static void AssertShown(ShieldIndicator indicator, bool shield, bool outline, bool cross, bool timer)
    {
        Assert.Equal(new[] { shield, outline, cross, timer },
            new[] { "shield", "outline", "cross", "timer" }.Select(n => Part<Transform>(indicator, n).gameObject.activeSelf));
    }

    [Fact]
    public void ShowsWhetherTheShieldBlocksAndParriesAsFoodWearsOff()
    {
        World.Settings();
        Humanoid enemy = World.Enemy("Brute", World.Weapon("Club", 60f));
        ShieldIndicator indicator = Bar(enemy);
        // With no local player, no part of the bar is shown.
        Player.m_localPlayer = null;
        Time.Advance(1f);
        AssertShown(indicator, false, false, false, false);

        // Parry safe for the whole window.
        Player player = World.Player(1000f);
        Time.Advance(1f);
        AssertShown(indicator, true, true, false, false);
        Assert.Equal(ParrySenseConfig.SafeColor.Value, Part<Image>(indicator, "shield").color);
        Assert.Same(ShieldIcons.Shield, Part<Image>(indicator, "shield").sprite);

        // The plain block fails when the meal is nearly gone; the parry never does.
        Verdict verdict = BlockMath.Evaluate(player, enemy);
        // Base health halfway between the two needs keeps the parry in reach even without food.
        // Maximum health starts 10 above the block's need, so only the block is lost as the
        // 60-second meal wears off.
        player.m_baseHP = (verdict.BlockHealth + verdict.ParryHealth) / 2f;
        player.m_maxHealth = verdict.BlockHealth + 10f;
        player.GetFoods().Add(World.Meal(player.m_maxHealth - player.m_baseHP, 60f));
        Time.Advance(1f);
        float blockLeft = FoodForecast.SecondsUntilBelow(player, verdict.BlockHealth);
        Assert.InRange(blockLeft, 1f, 59f);
        AssertShown(indicator, true, true, false, true);
        Assert.Equal(ParrySenseConfig.SafeColor.Value, Part<Image>(indicator, "shield").color);
        Color outline = Part<Image>(indicator, "outline").color;
        Assert.NotEqual(ParrySenseConfig.OutlineSafeColor.Value, outline);
        Assert.NotEqual(ParrySenseConfig.OutlineDangerColor.Value, outline);
        // The timer shows minutes and two-digit seconds of the truncated time; blockLeft stays
        // under 59, so minutes stay 0, e.g. 42.7 seconds shows 0:42.
        Assert.Equal($"0:{(int)blockLeft:00}", Part<TextMeshProUGUI>(indicator, "timer").text);

        // Nothing to block with.
        player.LeftItem = null;
        Time.Advance(1f);
        AssertShown(indicator, true, false, true, false);
        Assert.Equal(ParrySenseConfig.HopelessColor.Value, Part<Image>(indicator, "shield").color);

        // Nothing blockable to fear.
        enemy.GetInventory().GetAllItems().Clear();
        Time.Advance(1f);
        AssertShown(indicator, false, false, false, false);
    }

    [Fact]
    public void IconSizeSetsTheShieldAndABossGetsHalfAsMuchAgain()
    {
        World.Settings();
        // The shield is IconSize times ShieldIcons.CanvasScale, and a boss gets 1.5 times that,
        // e.g. 20 gives 30. The boss's cross takes 30 with no canvas scale.
        ParrySenseConfig.IconSize.Value = 20f;
        Humanoid boss = World.Enemy("Boss");
        boss.m_boss = true;

        Assert.Equal(20f * ShieldIcons.CanvasScale, Part<RectTransform>(Bar(World.Enemy("Brute")), "shield").sizeDelta.x);
        Assert.Equal(30f * ShieldIcons.CanvasScale, Part<RectTransform>(Bar(boss), "shield").sizeDelta.x);
        Assert.Equal(30f, Part<RectTransform>(Bar(boss), "cross").sizeDelta.x);
    }

    [Fact]
    public void LogVerdictsWritesEachChangedVerdictOnce()
    {
        World.Settings();
        ParrySenseConfig.LogVerdicts.Value = true;
        World.Player(1000f);
        Humanoid enemy = World.Enemy("Logged brute", World.Weapon("Club", 60f));
        Bar(enemy);
        // Standard output is swapped for the writer because the stub's LogInfo writes there; the
        // finally block puts it back even if a frame throws.
        StringWriter log = new StringWriter();
        TextWriter standardOutput = Console.Out;
        Console.SetOut(log);
        try
        {
            // Four frames with one level change must log two lines: the first verdict and the one
            // after level 2, with nothing for the repeated frames.
            Time.Advance(1f);
            Time.Advance(1f);
            enemy.m_level = 2;
            Time.Advance(1f);
            Time.Advance(1f);
        }
        finally
        {
            Console.SetOut(standardOutput);
        }
        Assert.Equal(2, log.ToString().Split('\n').Count(line => line.Contains("Logged brute: worst attack 'Club'")));
    }
}
