/*
 * Checks BlockMath.Evaluate against an enemy with two blockable weapons and an unblockable one:
 * the 60-damage Club is picked over the stronger but unblockable Bite, and a plain block needs
 * more health than a parry.
 */
using UnityEngine;
using Valheim_ParrySense;
using Xunit;

public class BlockMathTests
{
    [Fact]
    public void FindsTheWorstBlockableHitAndTheHealthEachDefenceNeeds()
    {
        Player player = World.Player(100f);
        Humanoid enemy = World.Enemy("Brute", World.Weapon("Club", 60f), World.Weapon("Knife", 20f),
            World.Weapon("Bite", 200f, blockable: false));

        Verdict verdict = BlockMath.Evaluate(player, enemy);
        Assert.True(verdict.HasBlockableAttack);
        Assert.Equal("Club", verdict.WorstAttack);
        Assert.True(verdict.BlockHealth > verdict.ParryHealth);
        Assert.True(verdict.ParryHealth > 0f);

        // A higher enemy level must raise the health the block needs.
        enemy.m_level = 3;
        Assert.True(BlockMath.Evaluate(player, enemy).BlockHealth > verdict.BlockHealth);

        player.LeftItem.m_shared.m_timedBlockBonus = 1f;
        Assert.Equal(float.PositiveInfinity, BlockMath.Evaluate(player, enemy).ParryHealth);

        // With nothing in the left hand, neither defence is possible at any health.
        player.LeftItem = null;
        Verdict bare = BlockMath.Evaluate(player, enemy);
        Assert.Equal(float.PositiveInfinity, bare.BlockHealth);
        Assert.Equal(float.PositiveInfinity, bare.ParryHealth);

        Humanoid biter = World.Enemy("Biter", World.Weapon("Bite", 200f, blockable: false));
        Assert.False(BlockMath.Evaluate(player, biter).HasBlockableAttack);
    }
}
