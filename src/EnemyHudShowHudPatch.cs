using System.Collections;
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace Valheim_ParrySense
{
    /// Hooks the vanilla enemy bars.
    ///
    /// EnemyHud.ShowHud runs when a character's bar is created: that is where the
    /// component is attached. Player characters have a hud too and are left alone.
    [HarmonyPatch(typeof(EnemyHud), "ShowHud")]
    static class EnemyHudShowHudPatch
    {
        private static readonly FieldInfo HudsField = AccessTools.Field(typeof(EnemyHud), "m_huds");
        private static FieldInfo s_guiField;

        static void Postfix(EnemyHud __instance, Character c, bool isMount)
        {
            if (isMount || c == null || c.IsPlayer()) return;
            if (!(HudsField?.GetValue(__instance) is IDictionary huds)) return;
            object hud = huds[c];
            if (hud == null) return;
            // The hud type is only known at run time; m_gui is looked up on the first hud and
            // reused.
            if (s_guiField == null) s_guiField = AccessTools.Field(hud.GetType(), "m_gui");
            if (!(s_guiField?.GetValue(hud) is GameObject gui)) return;
            // One indicator per bar, so skip if one is already attached.
            if (gui.GetComponent<ShieldIndicator>() != null) return;
            gui.AddComponent<ShieldIndicator>().Init(c);
        }
    }
}
