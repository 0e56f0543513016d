using System.Collections.Generic;
using UnityEngine;

namespace Valheim_ParrySense
{
    /// Answers: how much stagger does this enemy's worst blockable hit do to the player
    /// through the shield, both for a plain block and for a parry, and how much maximum
    /// health does the player need so that it does not stagger them?
    public static class BlockMath
    {
        /// Every blockable attack the enemy can throw, with its real damage and real
        /// stagger multiplier. One element per weapon in the enemy's inventory.
        static readonly List<HitData> s_hits = new List<HitData>();

        /// For logging only: the name of the item each of s_hits came from.
        static readonly List<string> s_names = new List<string>();

        /// <summary>
        /// Refills the shared s_hits and s_names, so calls must not overlap. With no blockable
        /// attack the default verdict is returned, with HasBlockableAttack false.
        /// </summary>
        public static Verdict Evaluate(Player player, Character enemy)
        {
            Verdict verdict = default(Verdict);
            CollectWorstHits(player, enemy);
            if (s_hits.Count == 0)
                return verdict;
            verdict.HasBlockableAttack = true;

            // The left-hand item blocks when present; otherwise the current weapon does.
            ItemDrop.ItemData shield = player.LeftItem ?? player.GetCurrentWeapon();
            if (shield == null)
            {
                // Nothing to block with, so no maximum health is enough for either.
                verdict.BlockHealth = float.PositiveInfinity;
                verdict.ParryHealth = float.PositiveInfinity;
                return verdict;
            }

            float skill = player.GetSkillFactor(Skills.SkillType.Blocking);
            float blockPower = shield.GetBlockPower(skill);
            float parryPower = blockPower;
            // A bonus of 1 or less means no timed block; ParryHealth is forced to infinity after
            // the loop.
            verdict.CanParryAtAll = shield.m_shared.m_timedBlockBonus > 1f;
            if (verdict.CanParryAtAll)
            {
                parryPower *= shield.m_shared.m_timedBlockBonus;
                player.GetSEMan().ModifyTimedBlockBonus(ref parryPower);
            }
            verdict.BlockPower = blockPower;
            verdict.ParryPower = parryPower;

            float stagger = 1f;
            player.GetSEMan().ModifyStagger(1f, ref stagger);

            HitData.DamageModifiers bodyModifiers = player.GetDamageModifiers();
            float bodyArmor = player.GetBodyArmor();
            float staggerFactor = player.m_staggerDamageFactor;

            for (int i = 0; i < s_hits.Count; i++)
            {
                float blocked = StaggerThroughBlock(s_hits[i], shield, blockPower, bodyModifiers, bodyArmor) * stagger;
                float parried = StaggerThroughBlock(s_hits[i], shield, parryPower, bodyModifiers, bodyArmor) * stagger;
                // The reported worst attack follows the plain block only.
                if (blocked > verdict.WorstStaggerDamage)
                {
                    verdict.WorstStaggerDamage = blocked;
                    verdict.WorstAttack = s_names[i];
                }
                // The player is staggered once the damage reaches max health times the stagger factor.
                float blockHealth = staggerFactor > 0f ? blocked / staggerFactor : 0f;
                // For example 40 stagger with a factor of 0.4 needs 100 maximum health. A factor
                // of 0 or less yields 0.
                float parryHealth = staggerFactor > 0f ? parried / staggerFactor : 0f;
                // Both start at 0 from the default verdict and keep the largest need across all
                // hits.
                verdict.BlockHealth = Mathf.Max(verdict.BlockHealth, blockHealth);
                verdict.ParryHealth = Mathf.Max(verdict.ParryHealth, parryHealth);
            }

            if (!verdict.CanParryAtAll)
                verdict.ParryHealth = float.PositiveInfinity;
            return verdict;
        }

        /// The stagger one hit causes when blocked with this power: the stagger of the part
        /// the shield lets through, plus the stagger of that part once it reaches the body.
        static float StaggerThroughBlock(HitData original, ItemDrop.ItemData shield, float power,
            HitData.DamageModifiers bodyModifiers, float bodyArmor)
        {
            // Work on a clone, because the same s_hits entry is passed again for the parry.
            HitData hit = original.Clone();
            HitData.DamageModifier ignored;

            if (shield.m_shared.m_damageModifiers.Count > 0)
            {
                HitData.DamageModifiers shieldModifiers = default(HitData.DamageModifiers);
                shieldModifiers.Apply(shield.m_shared.m_damageModifiers);
                hit.ApplyResistance(shieldModifiers, out ignored);
            }

            HitData.DamageTypes through = hit.m_damage.Clone();
            // Block power acts as armour on the damage that hits the shield.
            through.ApplyArmor(power);
            float blockStagger = through.GetTotalStaggerDamage();

            HitData taken = new HitData
            {
                m_damage = through,
                m_staggerMultiplier = hit.m_staggerMultiplier
            };
            taken.ApplyResistance(bodyModifiers, out ignored);
            taken.ApplyArmor(bodyArmor);
            taken.ApplyModifier(Game.m_localDamgeTakenRate);
            HitData.DamageTypes damage = taken.m_damage;
            // Body stagger counts only when more than 0.1 of the damage taken is neither fire,
            // poison nor spirit.
            float bodyStagger = damage.GetTotalDamage() - damage.m_fire - damage.m_poison - damage.m_spirit > 0.1f
                ? damage.GetTotalStaggerDamage() * taken.m_staggerMultiplier : 0f;

            return blockStagger + bodyStagger;
        }

        /// Fills s_hits with the strongest version of every blockable melee attack the enemy
        /// carries: level, random skill factor, missing-health bonuses, the last chain hit,
        /// status effects and difficulty all included.
        static void CollectWorstHits(Player player, Character enemy)
        {
            // Cleared first, so an enemy without inventory leaves both lists empty.
            s_hits.Clear();
            s_names.Clear();

            Humanoid humanoid = enemy as Humanoid;
            if (humanoid == null || humanoid.GetInventory() == null)
                return;

            ZNetView nview = enemy.GetComponent<ZNetView>();
            float randomSkill = nview != null && nview.GetZDO() != null
                ? nview.GetZDO().GetFloat(ZDOVars.s_randomSkillFactor, 1f) : 1f;
            // Each level above 1 adds half: level 3 gives 1 + 2 × 0.5 = 2.
            float levelFactor = 1f + Mathf.Max(0, enemy.GetLevel() - 1) * 0.5f;
            float difficulty = Game.instance != null
                ? Game.instance.GetDifficultyDamageScalePlayer(player.transform.position) : 1f;

            foreach (ItemDrop.ItemData item in humanoid.GetInventory().GetAllItems())
            {
                Attack attack = item.m_shared.m_attack;
                if (attack == null || attack.m_attackType == Attack.AttackType.None || !item.m_shared.m_blockable)
                    continue;

                HitData hit = new HitData
                {
                    m_damage = item.GetDamage(),
                    m_staggerMultiplier = attack.m_staggerMultiplier,
                    m_skill = item.m_shared.m_skillType,
                    m_blockable = true
                };
                if (hit.m_damage.GetTotalBlockableDamage() <= 0f)
                    continue;

                float multiplier = attack.m_damageMultiplier * randomSkill * levelFactor;
                if (attack.m_damageMultiplierPerMissingHP > 0f)
                    multiplier *= 1f + (enemy.GetMaxHealth() - enemy.GetHealth()) * attack.m_damageMultiplierPerMissingHP;
                if (attack.m_damageMultiplierByTotalHealthMissing > 0f)
                    multiplier *= 1f + (1f - enemy.GetHealthPercentage()) * attack.m_damageMultiplierByTotalHealthMissing;
                if (attack.m_attackChainLevels > 1)
                {
                    // Chains are rated by their last hit: doubled for horizontal and vertical,
                    // scaled by the area multiplier only when it exceeds 1.
                    if (attack.m_attackType == Attack.AttackType.Horizontal || attack.m_attackType == Attack.AttackType.Vertical)
                        multiplier *= 2f;
                    else if (attack.m_attackType == Attack.AttackType.Area && attack.m_lastChainDamageMultiplier > 1f)
                        multiplier *= attack.m_lastChainDamageMultiplier;
                }

                hit.m_damage.Modify(multiplier);
                enemy.GetSEMan().ModifyAttack(item.m_shared.m_skillType, ref hit);
                hit.ApplyModifier(difficulty);
                hit.ApplyModifier(Game.m_enemyDamageRate);

                // s_names stays index-aligned with s_hits.
                s_hits.Add(hit);
                s_names.Add(item.m_shared.m_name);
            }
        }
    }
}
