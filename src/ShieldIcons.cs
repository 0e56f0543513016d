using UnityEngine;
using UnityEngine.UI;

namespace Valheim_ParrySense
{
    /// Builds the icons the mod draws under an enemy's health bar.
    ///
    /// The shield is the game's own blocking skill icon, turned grey so that it can be
    /// tinted; the outline is a glow around the shield's shape; the cross is the map's
    /// "checked" pin mark, or a drawn red cross when that cannot be found.
    public static class ShieldIcons
    {
        /// Shield pixels, taken from the source icon.
        private const int Inner = 64;

        /// Room on each side of the shield for the outline.
        private const int Pad = 10;

        /// <summary>
        /// Reach is ceil(6) = 6 pixels and the glow fades out by 6.5, inside the Pad of 10.
        /// </summary>
        private const float OutlineRadius = 6f;

        /// Size of the padded canvas relative to the shield itself.
        public const float CanvasScale = 1.3125f;

        /// <summary>
        /// Stays false until every icon exists, so Ready keeps retrying on later calls.
        /// </summary>
        private static bool s_built;

        public static Sprite Shield { get; private set; }
        public static Sprite Outline { get; private set; }
        public static Sprite Cross { get; private set; }

        /// <summary>
        /// Builds the icons the first time it can; true once they exist.
        /// </summary>
        public static bool Ready()
        {
            if (s_built) return true;
            // The blocking skill icon is read from the local player's skills.
            if (Player.m_localPlayer == null) return false;
            Sprite source = FindShieldSprite();
            if (source == null) return false;
            BuildShield(source);
            Cross = FindCrossSprite() ?? DrawCross();
            s_built = true;
            ParrySensePlugin.Log.LogInfo(
                $"Icons built from sprite '{source.name}', cross from '{Cross.name}'.");
            return true;
        }

        private static Sprite FindShieldSprite()
        {
            // The blocking skill's icon first.
            Skills skills = Player.m_localPlayer.GetSkills();
            if (skills != null)
                foreach (Skills.SkillDef def in skills.m_skills)
                    if (def.m_skill == Skills.SkillType.Blocking && def.m_icon != null)
                        return def.m_icon;
            // Otherwise the wooden shield's item icon.
            GameObject prefab = ObjectDB.instance != null ? ObjectDB.instance.GetItemPrefab("ShieldWood") : null;
            ItemDrop item = prefab != null ? prefab.GetComponent<ItemDrop>() : null;
            if (item != null && item.m_itemData.m_shared.m_icons.Length > 0)
                return item.m_itemData.m_shared.m_icons[0];
            return null;
        }

        /// The cross the map puts on a checked pin.
        private static Sprite FindCrossSprite()
        {
            GameObject pin = Minimap.instance != null ? Minimap.instance.m_pinPrefab : null;
            Transform check = pin != null ? pin.transform.Find("Checked") : null;
            Image image = check != null ? check.GetComponent<Image>() : null;
            if (image == null) return null;
            return image.sprite;
        }

        /// Copies the source icon in grey onto a padded canvas, and draws the outline as
        /// the shield's alpha spread by OutlineRadius pixels.
        private static void BuildShield(Sprite source)
        {
            Texture2D copy = CopyReadable(source);
            // The canvas is 84 pixels square: 84 / 64 = 1.3125, the CanvasScale, which must change
            // with Inner or Pad.
            int size = Inner + 2 * Pad;
            int len = size * size;
            Color[] pixels = new Color[len];
            float[] alpha = new float[len];
            for (int y = 0; y < Inner; y++)
                for (int x = 0; x < Inner; x++)
                {
                    // Samples pixel centres. Any source size is resampled to 64 × 64.
                    Color p = copy.GetPixelBilinear((x + 0.5f) / Inner, (y + 0.5f) / Inner);
                    // Grey from luminance, kept bright enough to be tinted.
                    float luma = p.r * 0.299f + p.g * 0.587f + p.b * 0.114f;
                    // Black maps to 0.3, so dark parts still show the tint.
                    float value = Mathf.Lerp(0.3f, 1f, luma);
                    int i = (y + Pad) * size + x + Pad;
                    pixels[i] = new Color(value, value, value, p.a);
                    alpha[i] = p.a;
                }
            // The readable copy is only needed for sampling.
            Object.Destroy(copy);

            Color[] back = new Color[len];
            int reach = Mathf.CeilToInt(OutlineRadius);
            for (int gy = 0; gy < size; gy++)
                for (int gx = 0; gx < size; gx++)
                {
                    float force = 0f;
                    // Stops after a row once full strength is found.
                    for (int dy = -reach; dy <= reach && force < 1f; dy++)
                    {
                        int ny = gy + dy;
                        if (ny < 0 || ny >= size) continue;
                        for (int dx = -reach; dx <= reach; dx++)
                        {
                            int nx = gx + dx;
                            if (nx < 0 || nx >= size) continue;
                            // Weight is 1 up to 5.5 pixels away, 0.5 at 6 and 0 from 6.5, which
                            // gives an anti-aliased edge.
                            float weight = Mathf.Clamp01(OutlineRadius + 0.5f - Mathf.Sqrt(dx * dx + dy * dy));
                            force = Mathf.Max(force, alpha[ny * size + nx] * weight);
                        }
                    }
                    // White, so the image colour alone sets the outline's tint.
                    back[gy * size + gx] = new Color(1f, 1f, 1f, force);
                }

            Shield = MakeSprite(pixels, size, "ParrySense_shield");
            Outline = MakeSprite(back, size, "ParrySense_outline");
        }

        /// A readable copy of the sprite's part of its texture, which itself may not be
        /// readable.
        private static Texture2D CopyReadable(Sprite sprite)
        {
            Texture2D source = sprite.texture;
            Rect r = sprite.textureRect;
            RenderTexture shared = RenderTexture.GetTemporary(
                source.width, source.height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
            // The whole texture is blitted since the sprite may cover only part of it; its rect is
            // read back below.
            Graphics.Blit(source, shared);
            RenderTexture previous = RenderTexture.active;
            // ReadPixels reads the active render texture; the previous one is restored afterwards.
            RenderTexture.active = shared;
            Texture2D copy = new Texture2D((int)r.width, (int)r.height, TextureFormat.RGBA32, false);
            copy.ReadPixels(new Rect(r.x, r.y, r.width, r.height), 0, 0);
            copy.Apply();
            RenderTexture.active = previous;
            RenderTexture.ReleaseTemporary(shared);
            copy.filterMode = FilterMode.Bilinear;
            copy.wrapMode = TextureWrapMode.Clamp;
            return copy;
        }

        /// A red cross, for when the map's pin cross cannot be found.
        private static Sprite DrawCross()
        {
            Color[] pixels = new Color[Inner * Inner];
            Color red = new Color(0.85f, 0.1f, 0.1f, 1f);
            for (int y = 0; y < Inner; y++)
                for (int x = 0; x < Inner; x++)
                {
                    // Distances to the two diagonals give full alpha within 4 pixels, fading to 0
                    // at 5.
                    float d1 = Mathf.Abs(x - y) / 1.414f;
                    float d2 = Mathf.Abs(x + y - 63) / 1.414f;
                    float alpha = Mathf.Clamp01(5f - Mathf.Min(d1, d2));
                    // Cuts the arms 7 pixels short of each edge.
                    bool inside = x > 6 && x < 57 && y > 6 && y < 57;
                    pixels[y * Inner + x] = inside ? new Color(red.r, red.g, red.b, alpha) : Color.clear;
                }
            return MakeSprite(pixels, Inner, "ParrySense_cross");
        }

        private static Sprite MakeSprite(Color[] pixels, int size, string name)
        {
            Texture2D texture = new Texture2D(size, size, TextureFormat.RGBA32, false);
            texture.name = name;
            texture.filterMode = FilterMode.Bilinear;
            texture.wrapMode = TextureWrapMode.Clamp;
            texture.SetPixels(pixels);
            // No mipmaps, and the pixel copy is dropped, leaving the texture unreadable from
            // script.
            texture.Apply(false, true);
            Sprite sprite = Sprite.Create(texture,
                new Rect(0f, 0f, size, size), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
