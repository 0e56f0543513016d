/*
 * Declares every setting as a static BepInEx config entry and binds them all, under the sections
 * General, Display, Colors and Advanced, to the file it is given. The fields stay null until Bind
 * runs, so Bind has to be called before any of them is read; the plugin's Awake does this first.
 * For the entries with an AcceptableValueRange, BepInEx clamps values outside that range back into
 * it.
 */
using BepInEx.Configuration;
using UnityEngine;

namespace Valheim_ParrySense
{
    /// All of the mod's settings, in one place.
    public static class ParrySenseConfig
    {
        public static ConfigEntry<bool> Enabled;
        public static ConfigEntry<float> IconSize;
        public static ConfigEntry<float> WarnMinutes;
        public static ConfigEntry<bool> ShowTimer;
        public static ConfigEntry<Color> SafeColor;
        public static ConfigEntry<Color> WarnColor;
        public static ConfigEntry<Color> DangerColor;
        public static ConfigEntry<Color> HopelessColor;
        public static ConfigEntry<Color> OutlineSafeColor;
        public static ConfigEntry<Color> OutlineDangerColor;
        public static ConfigEntry<float> RefreshInterval;
        public static ConfigEntry<bool> LogVerdicts;

        /// <summary>
        /// Each call returns an entry holding the value already stored in the file, or writes the
        /// default and its description when the key is missing.
        /// </summary>
        public static void Bind(ConfigFile config)
        {
            Enabled = config.Bind("General", "Enabled", true,
                "Master switch. Turn off to disable the mod without uninstalling it.");

            IconSize = config.Bind("Display", "IconSize", 18f,
                new ConfigDescription("Size of the shield under a regular enemy's health bar, in pixels of the HUD canvas. The boss bar gets half as much again.",
                    new AcceptableValueRange<float>(8f, 64f)));
            // The range of 0.5 to 60 minutes keeps the window above zero; the default of 5 gives a
            // window of 300 seconds.
            WarnMinutes = config.Bind("Display", "WarnMinutes", 5f,
                new ConfigDescription(
                    "Warning window. The shield (parry) turns from SafeColor to WarnColor, then DangerColor, and the outline (plain block) from OutlineSafeColor to OutlineDangerColor, when food wearing off will make them fail in less than this many minutes.",
                    new AcceptableValueRange<float>(0.5f, 60f)));
            ShowTimer = config.Bind("Display", "ShowTimer", true,
                "Write the time left (m:ss) next to the shield while inside the warning window: "
                + "time until the block fails while it still holds, then until the parry fails.");

            SafeColor = config.Bind("Colors", "SafeColor", new Color(0.55f, 1f, 0.55f, 1f),
                "Shield tint when the parry will still hold after WarnMinutes.");
            WarnColor = config.Bind("Colors", "WarnColor", new Color(1f, 0.9f, 0.3f, 1f),
                "Shield tint halfway through the warning window.");
            DangerColor = config.Bind("Colors", "DangerColor", new Color(1f, 0.25f, 0.2f, 1f),
                "Shield tint when the parry is about to fail.");
            // Unlike the other defaults, this alpha is 0.9, which leaves the grey shield slightly
            // see-through.
            HopelessColor = config.Bind("Colors", "HopelessColor", new Color(0.45f, 0.45f, 0.45f, 0.9f),
                "Shield tint when the parry does not hold (the red cross is shown too).");

            OutlineSafeColor = config.Bind("Colors", "OutlineSafeColor", new Color(1f, 0.82f, 0.25f, 1f),
                "Outline around the shield, shown while a plain block holds, when it will still hold after WarnMinutes.");
            OutlineDangerColor = config.Bind("Colors", "OutlineDangerColor", new Color(1f, 0.15f, 0.1f, 1f),
                "Outline colour when the plain block is about to fail.");

            // The lower bound of 0.05 seconds caps the work at 20 evaluations a second for each
            // enemy.
            RefreshInterval = config.Bind("Advanced", "RefreshInterval", 0.25f,
                new ConfigDescription("Seconds between two evaluations of one enemy.",
                    new AcceptableValueRange<float>(0.05f, 2f)));

            LogVerdicts = config.Bind("Advanced", "LogVerdicts", false,
                "Write every change of verdict to the BepInEx log, with the numbers behind it: worst hit, stagger it causes, maximum health needed. For checking the mod against the game.");
        }
    }
}
