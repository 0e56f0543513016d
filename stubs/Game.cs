// Stand-in for the game's own types that the plug-in uses, which ship only with the game: the
// members it calls, public fields that the example and the tests set, and plain rules of the
// stand-in's own where the game computes (damage, armour, resistances, block power).
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Character : MonoBehaviour
{
    public int m_level = 1;
    public float m_health = 100f;
    public float m_maxHealth = 100f;
    public bool m_boss;
    /// Staggered once the stagger damage reaches maximum health times this.
    public float m_staggerDamageFactor = 0.4f;
    private readonly SEMan m_seman = new SEMan();

    public virtual bool IsPlayer() => false;
    public bool IsBoss() => m_boss;
    public int GetLevel() => m_level;
    public float GetHealth() => m_health;
    public float GetMaxHealth() => m_maxHealth;
    public float GetHealthPercentage() => m_health / m_maxHealth;
    public SEMan GetSEMan() => m_seman;
}

public class Humanoid : Character
{
    private readonly Inventory m_inventory = new Inventory();
    public ItemDrop.ItemData m_rightItem;

    public ItemDrop.ItemData LeftItem { get; set; }

    public Inventory GetInventory() => m_inventory;
    public ItemDrop.ItemData GetCurrentWeapon() => m_rightItem;
}

public class Player : Humanoid
{
    public static Player m_localPlayer;
    /// Maximum health without food.
    public float m_baseHP = 25f;
    public float m_bodyArmor;
    public HitData.DamageModifiers m_damageModifiers;
    private readonly Skills m_skills = new Skills();
    private readonly List<Food> m_foods = new List<Food>();

    public class Food
    {
        public ItemDrop.ItemData m_item;
        /// Seconds of burn time left.
        public float m_time;
    }

    public override bool IsPlayer() => true;
    public Skills GetSkills() => m_skills;
    public float GetSkillFactor(Skills.SkillType skill) => m_skills.m_levels.TryGetValue(skill, out float level) ? level / 100f : 0f;
    public float GetBodyArmor() => m_bodyArmor;
    public HitData.DamageModifiers GetDamageModifiers() => m_damageModifiers;
    public List<Food> GetFoods() => m_foods;
    public float GetBaseFoodHP() => m_baseHP;
}

public class Skills
{
    public enum SkillType { None, Swords, Clubs, Blocking }

    public class SkillDef
    {
        public SkillType m_skill;
        public Sprite m_icon;
    }

    public List<SkillDef> m_skills = new List<SkillDef>();
    /// Levels from 0 to 100.
    public Dictionary<SkillType, float> m_levels = new Dictionary<SkillType, float>();
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> m_items = new List<ItemDrop.ItemData>();

    public List<ItemDrop.ItemData> GetAllItems() => m_items;
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public SharedData m_shared = new SharedData();

        /// Full blocking skill doubles the shield's block power.
        public float GetBlockPower(float skillFactor) => m_shared.m_blockPower * (1f + skillFactor);
        public HitData.DamageTypes GetDamage() => m_shared.m_damages;
    }

    public class SharedData
    {
        public string m_name = "";
        public Sprite[] m_icons = new Sprite[0];
        public Skills.SkillType m_skillType;
        public HitData.DamageTypes m_damages;
        public Attack m_attack;
        public bool m_blockable;
        public float m_blockPower;
        public float m_timedBlockBonus = 1f;
        public List<HitData.DamageModPair> m_damageModifiers = new List<HitData.DamageModPair>();
        /// Health a meal gives while fresh, and its burn time in seconds.
        public float m_food;
        public float m_foodBurnTime;
    }
}

public class Attack
{
    public enum AttackType { Horizontal, Vertical, Area, None }

    public AttackType m_attackType;
    public float m_damageMultiplier = 1f;
    public float m_staggerMultiplier = 1f;
    public float m_damageMultiplierPerMissingHP;
    public float m_damageMultiplierByTotalHealthMissing;
    public int m_attackChainLevels = 1;
    public float m_lastChainDamageMultiplier = 1f;
}

public class HitData
{
    public DamageTypes m_damage;
    public float m_staggerMultiplier = 1f;
    public Skills.SkillType m_skill;
    public bool m_blockable;

    public enum DamageType { Blunt, Slash, Fire, Poison, Spirit }
    /// Resistant halves a damage type, Weak adds half, Immune cancels it.
    public enum DamageModifier { Normal, Resistant, Weak, Immune }

    public struct DamageModPair
    {
        public DamageType m_type;
        public DamageModifier m_modifier;
    }

    public struct DamageModifiers
    {
        public DamageModifier m_blunt, m_slash, m_fire, m_poison, m_spirit;

        public void Apply(List<DamageModPair> modifiers)
        {
            foreach (DamageModPair pair in modifiers)
                switch (pair.m_type)
                {
                    case DamageType.Blunt: m_blunt = pair.m_modifier; break;
                    case DamageType.Slash: m_slash = pair.m_modifier; break;
                    case DamageType.Fire: m_fire = pair.m_modifier; break;
                    case DamageType.Poison: m_poison = pair.m_modifier; break;
                    case DamageType.Spirit: m_spirit = pair.m_modifier; break;
                }
        }
    }

    public struct DamageTypes
    {
        public float m_blunt, m_slash, m_fire, m_poison, m_spirit;

        public DamageTypes Clone() => this;
        public float GetTotalDamage() => m_blunt + m_slash + m_fire + m_poison + m_spirit;
        /// Physical damage staggers.
        public float GetTotalStaggerDamage() => m_blunt + m_slash;
        /// Poison goes past a shield.
        public float GetTotalBlockableDamage() => GetTotalDamage() - m_poison;

        public void Modify(float multiplier)
        {
            m_blunt *= multiplier;
            m_slash *= multiplier;
            m_fire *= multiplier;
            m_poison *= multiplier;
            m_spirit *= multiplier;
        }

        /// Armour keeps total / (total + armour) of every type.
        public void ApplyArmor(float armor)
        {
            float total = GetTotalDamage();
            if (total > 0f) Modify(total / (total + armor));
        }
    }

    public HitData Clone() => (HitData)MemberwiseClone();
    public void ApplyArmor(float armor) => m_damage.ApplyArmor(armor);
    public void ApplyModifier(float multiplier) => m_damage.Modify(multiplier);

    /// significantModifier is the modifier met by the largest damage type.
    public void ApplyResistance(DamageModifiers modifiers, out DamageModifier significantModifier)
    {
        float most = -1f;
        significantModifier = DamageModifier.Normal;
        m_damage.m_blunt = Resist(m_damage.m_blunt, modifiers.m_blunt, ref most, ref significantModifier);
        m_damage.m_slash = Resist(m_damage.m_slash, modifiers.m_slash, ref most, ref significantModifier);
        m_damage.m_fire = Resist(m_damage.m_fire, modifiers.m_fire, ref most, ref significantModifier);
        m_damage.m_poison = Resist(m_damage.m_poison, modifiers.m_poison, ref most, ref significantModifier);
        m_damage.m_spirit = Resist(m_damage.m_spirit, modifiers.m_spirit, ref most, ref significantModifier);
    }

    private static float Resist(float damage, DamageModifier modifier, ref float most, ref DamageModifier significant)
    {
        if (damage > most)
        {
            most = damage;
            significant = modifier;
        }
        switch (modifier)
        {
            case DamageModifier.Resistant: return damage * 0.5f;
            case DamageModifier.Weak: return damage * 1.5f;
            case DamageModifier.Immune: return 0f;
            default: return damage;
        }
    }
}

/// The stand-in has no status effects: each Modify leaves the value as it is.
public class SEMan
{
    public void ModifyTimedBlockBonus(ref float timedBlockBonus)
    {
    }

    public void ModifyStagger(float baseValue, ref float use)
    {
    }

    public void ModifyAttack(Skills.SkillType skill, ref HitData hitData)
    {
    }
}

public class Game : MonoBehaviour
{
    public static Game instance;
    public static float m_localDamgeTakenRate = 1f;
    public static float m_enemyDamageRate = 1f;
    /// How fast food burns: seconds of burn time used per second.
    public static float m_foodRate = 1f;

    /// The game scales damage by the players nearby; the stand-in's world has one.
    public float GetDifficultyDamageScalePlayer(Vector3 position) => 1f;
}

public class ZNetView : MonoBehaviour
{
    public ZDO m_zdo;

    public ZDO GetZDO() => m_zdo;
}

public class ZDO
{
    public Dictionary<int, float> m_floats = new Dictionary<int, float>();

    public float GetFloat(int hash, float defaultValue) => m_floats.TryGetValue(hash, out float value) ? value : defaultValue;
}

public static class ZDOVars
{
    public static readonly int s_randomSkillFactor = "RandomSkillFactor".GetHashCode();
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<GameObject> m_items = new List<GameObject>();

    public GameObject GetItemPrefab(string name) => m_items.Find(item => item.name == name);
}

public class Minimap : MonoBehaviour
{
    public static Minimap instance;
    public GameObject m_pinPrefab;
}

/// The enemies' health bars.
public class EnemyHud : MonoBehaviour
{
    private readonly Dictionary<Character, HudData> m_huds = new Dictionary<Character, HudData>();

    private class HudData
    {
        public GameObject m_gui;
    }

    /// Creates a character's bar the first time it is shown, under this hud, named after the
    /// character. Never inlined, so that a Harmony patch of it always runs.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShowHud(Character c, bool isMount)
    {
        if (m_huds.ContainsKey(c)) return;
        GameObject gui = new GameObject(c.gameObject.name);
        gui.transform.SetParent(transform, false);
        m_huds[c] = new HudData { m_gui = gui };
    }
}
