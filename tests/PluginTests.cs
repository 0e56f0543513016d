/*
 * Checks how the plug-in's start hooks the enemy hud. With a settings file that turns the plug-in
 * off, a shown enemy's bar gets no shield. With the file gone, the start writes defaults that turn
 * it on, and an ordinary enemy's bar gains one shield while the player's and a mount's bars get
 * none.
 */
using System.IO;
using UnityEngine;
using Valheim_ParrySense;
using Xunit;

public class PluginTests
{
    /// Harmony's patches hold for the whole test process: this is the only test that starts
    /// the plug-in, and it starts it disabled first.
    [Fact]
    public void TheStartHooksEveryEnemyBarOnceUnlessDisabled()
    {
        // The file lives under the working directory's BepInEx/config and is named after the
        // plug-in's GUID, so the start reads Enabled as false.
        string settings = Path.Combine("BepInEx", "config", ParrySensePlugin.GUID + ".cfg");
        Directory.CreateDirectory(Path.GetDirectoryName(settings));
        File.WriteAllText(settings, "[General]\nEnabled = false\n");
        new GameObject("Loader").AddComponent<ParrySensePlugin>();
        EnemyHud hud = new GameObject("EnemyHud").AddComponent<EnemyHud>();
        hud.ShowHud(World.Enemy("Ignored brute", World.Weapon("Club", 60f)), false);
        Assert.Null(hud.transform.Find("Ignored brute").GetComponent<ShieldIndicator>());

        // With the file deleted, the second start has no setting to read and writes the defaults.
        File.Delete(settings);
        new GameObject("Loader").AddComponent<ParrySensePlugin>();
        Assert.Contains("Enabled = true", File.ReadAllText(settings));
        Humanoid enemy = World.Enemy("Brute", World.Weapon("Club", 60f));
        hud.ShowHud(enemy, false);
        // Showing the same enemy a second time must not add a second indicator; the count of four
        // children below checks this.
        hud.ShowHud(enemy, false);
        Transform bar = hud.transform.Find("Brute");
        Assert.NotNull(bar.GetComponent<ShieldIndicator>());
        // One indicator's outline, shield, cross and timer.
        Assert.Equal(4, bar.childCount);

        hud.ShowHud(World.Player(100f), false);
        hud.ShowHud(World.Enemy("Mount", World.Weapon("Hoof", 60f)), true);
        Assert.Null(hud.transform.Find("Player").GetComponent<ShieldIndicator>());
        Assert.Null(hud.transform.Find("Mount").GetComponent<ShieldIndicator>());
    }
}
