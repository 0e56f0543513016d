using UnityEngine;

namespace Valheim_ParrySense
{
    /// Answers: how much maximum health will a player have some seconds from now,
    /// as the food they have eaten wears off?
    public static class FoodForecast
    {
        private static int s_frame = -1;
        private static float s_offset;
        private static float s_horizon;

        public static float MaxHealthIn(Player player, float seconds)
        {
            Prepare(player);
            // The offset carries modifiers other than food into the forecast, held constant.
            return RawMaxHealth(player, seconds) + s_offset;
        }

        /// <summary>
        /// When will MaxHealthIn first reach the threshold? 0 when it already is there;
        /// positive infinity when food does not wear off, or the maximum health
        /// never gets lower than the threshold before the last food runs out.
        /// </summary>
        public static float SecondsUntilBelow(Player player, float threshold)
        {
            Prepare(player);
            if (player.GetMaxHealth() <= threshold) return 0f;
            if (Game.m_foodRate <= 0f) return float.PositiveInfinity;
            // Still above the threshold when the last food runs out, so it never drops below.
            if (RawMaxHealth(player, s_horizon) + s_offset > threshold) return float.PositiveInfinity;

            float lo = 0f;
            float hi = s_horizon;
            // Thirty halvings shrink the bracket to horizon / 2^30; returning hi gives a time at
            // or just past the crossing.
            for (int i = 0; i < 30; i++)
            {
                float mid = (lo + hi) * 0.5f;
                // Bisection relies on RawMaxHealth falling as time passes.
                if (RawMaxHealth(player, mid) + s_offset > threshold) lo = mid;
                else hi = mid;
            }
            return hi;
        }

        /// <summary>
        /// offset is the difference between the maximum health right now and what the
        /// curve says now; horizon is the time until the longest-lasting food runs out.
        /// Both are computed once per frame.
        /// </summary>
        static void Prepare(Player player)
        {
            // Cached per frame whatever player is passed, so all calls in one frame must be for
            // the same player.
            if (s_frame == Time.frameCount) return;
            s_frame = Time.frameCount;
            s_offset = player.GetMaxHealth() - RawMaxHealth(player, 0f);
            float longest = 0f;
            foreach (Player.Food food in player.GetFoods())
                longest = Mathf.Max(longest, food.m_time);
            s_horizon = Game.m_foodRate > 0f ? longest / Game.m_foodRate : 0f;
        }

        /// <summary>
        /// RawMaxHealth is the maximum health from base and food when seconds have passed,
        /// ignoring any other modifier.
        /// </summary>
        static float RawMaxHealth(Player player, float seconds)
        {
            float value = player.GetBaseFoodHP();
            float used = seconds * Game.m_foodRate;
            var meals = player.GetFoods();
            for (int i = 0; i < meals.Count; i++)
            {
                Player.Food meal = meals[i];
                float left = meal.m_time - used;
                if (left <= 0f || meal.m_item == null) continue;
                float burn = meal.m_item.m_shared.m_foodBurnTime;
                // Food health falls as fraction^0.3: with half its burn time left, a 50-health
                // food still gives about 40.6.
                float fraction = burn > 0f ? Mathf.Clamp01(left / burn) : 0f;
                value += meal.m_item.m_shared.m_food
                    * Mathf.Pow(fraction, 0.3f);
            }
            return value;
        }
    }
}
