/*
 * Acts as the BepInEx entry point: on load it exposes the logger and binds the settings, and it
 * applies the assembly's Harmony patches only when Enabled is true.
 */
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;

namespace Valheim_ParrySense
{
    [BepInPlugin(GUID, NAME, VERSION)]
    public class ParrySensePlugin : BaseUnityPlugin
    {
        public const string GUID = "Altalix.Valheim_ParrySense";
        public const string NAME = "Parry Sense";
        public const string VERSION = "1.0.0";

        public static ManualLogSource Log { get; private set; }

        void Awake()
        {
            Log = Logger;
            ParrySenseConfig.Bind(Config);
            // When this is false at startup, no patch is applied, so turning it on later does
            // nothing until the game restarts.
            if (!ParrySenseConfig.Enabled.Value)
            {
                Log.LogInfo("Disabled by configuration, nothing is hooked.");
                return;
            }
            new Harmony(GUID).PatchAll();
            Log.LogInfo($"{NAME} {VERSION} ready.");
        }
    }
}
