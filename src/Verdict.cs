namespace Valheim_ParrySense
{
    /// What BlockMath found for one enemy against the local player.
    public struct Verdict
    {
        /// False when the enemy carries no blockable attack; every other field is then unset.
        public bool HasBlockableAttack;

        /// Whether the shield has a timed block bonus above 1 at all.
        public bool CanParryAtAll;

        /// The shield's block power with the player's blocking skill.
        public float BlockPower;

        /// The block power of a parry: BlockPower times the timed block bonus.
        public float ParryPower;

        /// The largest stagger one hit causes through a plain block.
        public float WorstStaggerDamage;

        /// The name of the item that hit comes from.
        public string WorstAttack;

        /// The maximum health needed so that no hit staggers through a plain block.
        public float BlockHealth;

        /// The maximum health needed so that no hit staggers through a parry.
        public float ParryHealth;
    }
}
