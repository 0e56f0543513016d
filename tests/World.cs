using System;
using System.IO;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;
using Valheim_ParrySense;
using Xunit;

// The stand-ins' state is static, as the engine's is.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Sets up what the loader and the game would: the settings, the local player, enemies.
static class World
{
    /// Binds the settings to a new file and gives the plug-in its log, as Awake does, without
    /// patching anything.
    public static void Settings()
    {
        ParrySenseConfig.Bind(new ConfigFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cfg")));
        typeof(ParrySensePlugin).GetProperty("Log").SetValue(null, new ManualLogSource("Parry Sense"));
    }

    /// The local player: 25 base health, a shield of 20 block power that parries at twice that,
    /// and a blocking skill icon of 16 pixels in a brown square.
    public static Player Player(float maxHealth)
    {
        Player player = new GameObject("Player").AddComponent<Player>();
        player.m_maxHealth = maxHealth;
        player.LeftItem = new ItemDrop.ItemData();
        player.LeftItem.m_shared.m_blockPower = 20f;
        player.LeftItem.m_shared.m_timedBlockBonus = 2f;
        Texture2D icon = new Texture2D(16, 16, TextureFormat.RGBA32, false);
        Color[] pixels = new Color[256];
        for (int i = 0; i < pixels.Length; i++)
            pixels[i] = new Color(0.6f, 0.4f, 0.2f, 1f);
        icon.SetPixels(pixels);
        player.GetSkills().m_skills.Add(new Skills.SkillDef
        {
            m_skill = Skills.SkillType.Blocking,
            m_icon = Sprite.Create(icon, new Rect(0f, 0f, 16f, 16f), new Vector2(0.5f, 0.5f))
        });
        global::Player.m_localPlayer = player;
        return player;
    }

    public static Humanoid Enemy(string name, params ItemDrop.ItemData[] weapons)
    {
        Humanoid enemy = new GameObject(name).AddComponent<Humanoid>();
        enemy.GetInventory().GetAllItems().AddRange(weapons);
        return enemy;
    }

    public static ItemDrop.ItemData Weapon(string name, float blunt, bool blockable = true)
    {
        ItemDrop.ItemData weapon = new ItemDrop.ItemData();
        weapon.m_shared.m_name = name;
        weapon.m_shared.m_blockable = blockable;
        weapon.m_shared.m_attack = new Attack();
        weapon.m_shared.m_damages.m_blunt = blunt;
        return weapon;
    }

    /// A meal that gives its health for as long as it burns.
    public static Player.Food Meal(float health, float seconds)
    {
        ItemDrop.ItemData item = new ItemDrop.ItemData();
        item.m_shared.m_food = health;
        item.m_shared.m_foodBurnTime = seconds;
        return new Player.Food { m_item = item, m_time = seconds };
    }
}
