// The host's part, which BepInEx and the game play in a real start: loads the plug-in, sets up the
// local player and an enemy, shows the enemy's bar, runs frames and prints what the bar shows.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Valheim_ParrySense;

static class Program
{
    static void Main()
    {
        // The loader: Awake binds the settings and patches EnemyHud.ShowHud.
        new GameObject("BepInEx_Manager").AddComponent<ParrySensePlugin>();

        // The game: the local player, whose blocking skill icon is a grey square of 8 pixels.
        Player player = new GameObject("Player").AddComponent<Player>();
        Player.m_localPlayer = player;
        Texture2D icon = new Texture2D(8, 8, TextureFormat.RGBA32, false);
        icon.SetPixels(Array.ConvertAll(new int[64], i => new Color(0.5f, 0.5f, 0.5f, 1f)));
        player.GetSkills().m_skills.Add(new Skills.SkillDef
        {
            m_skill = Skills.SkillType.Blocking,
            m_icon = Sprite.Create(icon, new Rect(0f, 0f, 8f, 8f), new Vector2(0.5f, 0.5f))
        });
        player.GetSkills().m_levels[Skills.SkillType.Blocking] = 20f;
        player.LeftItem = new ItemDrop.ItemData();
        player.LeftItem.m_shared.m_name = "Round shield";
        player.LeftItem.m_shared.m_blockPower = 30f;
        player.LeftItem.m_shared.m_timedBlockBonus = 2f;
        player.m_baseHP = 25f;
        player.m_maxHealth = 74f;
        player.GetFoods().Add(Meal(40f, 1200f, 400f));
        player.GetFoods().Add(Meal(20f, 900f, 900f));

        // An enemy with a club, the enemy hud, and the enemy's bar as it comes near.
        Humanoid enemy = new GameObject("Brute").AddComponent<Humanoid>();
        ItemDrop.ItemData club = new ItemDrop.ItemData();
        club.m_shared.m_name = "Club";
        club.m_shared.m_blockable = true;
        club.m_shared.m_attack = new Attack();
        club.m_shared.m_damages.m_blunt = 30f;
        enemy.GetInventory().GetAllItems().Add(club);
        EnemyHud hud = new GameObject("EnemyHud").AddComponent<EnemyHud>();
        hud.ShowHud(enemy, false);
        for (int frame = 0; frame < 10; frame++)
            Time.Advance(0.1f);

        Transform bar = hud.transform.Find("Brute");
        if (bar.GetComponent<ShieldIndicator>() == null)
            Console.WriteLine("The bar has no shield.");
        else
            foreach (string part in new[] { "shield", "outline", "cross", "timer" })
            {
                Transform child = bar.Find("ParrySense_" + part);
                Graphic graphic = child.GetComponent<Graphic>();
                Console.WriteLine($"{part}: {(child.gameObject.activeSelf ? "shown" : "hidden")}, colour {graphic.color}, "
                    + $"size {((RectTransform)child).sizeDelta}{(graphic is TextMeshProUGUI text ? ", text " + text.text : "")}");
            }
    }

    /// A meal of this much health and burn time, with some of it left.
    static Player.Food Meal(float health, float burnTime, float left)
    {
        ItemDrop.ItemData item = new ItemDrop.ItemData();
        item.m_shared.m_food = health;
        item.m_shared.m_foodBurnTime = burnTime;
        return new Player.Food { m_item = item, m_time = left };
    }
}
