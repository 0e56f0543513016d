using System.Reflection;
using UnityEngine;
using Valheim_ParrySense;
using Xunit;

public class ShieldIconsTests
{
    static Color Pixel(Sprite sprite, int x, int y)
    {
        Texture2D texture = sprite.texture;
        return texture.GetPixelBilinear((x + 0.5f) / texture.width, (y + 0.5f) / texture.height);
    }

    [Fact]
    public void ReadyBuildsAGreyPaddedShieldItsOutlineAndACross()
    {
        World.Settings();
        // Another test may have built the icons already.
        typeof(ShieldIcons).GetField("s_built", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Player.m_localPlayer = null;
        Assert.False(ShieldIcons.Ready());

        World.Player(100f);
        Assert.True(ShieldIcons.Ready());
        Assert.Equal(84, ShieldIcons.Shield.texture.width);
        Assert.Equal(84, ShieldIcons.Outline.texture.height);
        // The 16-pixel brown icon fills the shield's 64 pixels from 10 to 73, in grey.
        Color shield = Pixel(ShieldIcons.Shield, 42, 42);
        Assert.Equal(1f, shield.a);
        Assert.Equal(shield.r, shield.g);
        Assert.Equal(shield.g, shield.b);
        Assert.Equal(0f, Pixel(ShieldIcons.Shield, 5, 42).a);
        // The outline reaches 6 pixels past the shield's own.
        Assert.Equal(1f, Pixel(ShieldIcons.Outline, 5, 42).a);
        Assert.Equal(0f, Pixel(ShieldIcons.Outline, 2, 42).a);
        // No map pin, so the cross is drawn.
        Assert.Equal("ParrySense_cross", ShieldIcons.Cross.name);
        Assert.Equal(1f, Pixel(ShieldIcons.Cross, 32, 32).a);
    }
}
