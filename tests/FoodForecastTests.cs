/*
 * Checks that SecondsUntilBelow finds when a wearing-off meal brings maximum health down to a
 * threshold, and that MaxHealthIn agrees on both sides of that moment.
 */
using UnityEngine;
using Valheim_ParrySense;
using Xunit;

public class FoodForecastTests
{
    [Fact]
    public void SecondsUntilBelowIsWhenWearingFoodReachesTheThreshold()
    {
        // 25 base health and a 40-health meal of 1000 seconds.
        Player player = World.Player(65f);
        player.GetFoods().Add(World.Meal(40f, 1000f));
        // FoodForecast caches per frame.
        Time.Advance(0f);

        // 65 is the health now, so 0 seconds; 20 lies below the 25 base health, so it is never
        // reached.
        Assert.Equal(0f, FoodForecast.SecondsUntilBelow(player, 65f));
        Assert.Equal(float.PositiveInfinity, FoodForecast.SecondsUntilBelow(player, 20f));
        float seconds = FoodForecast.SecondsUntilBelow(player, 50f);
        Assert.InRange(seconds, 1f, 1000f);
        Assert.InRange(FoodForecast.MaxHealthIn(player, seconds), 49.99f, 50f);
        Assert.True(FoodForecast.MaxHealthIn(player, seconds - 0.01f) > 50f);
    }
}
