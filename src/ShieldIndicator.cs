using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Valheim_ParrySense
{
    /// The shield under one enemy's health bar.
    ///
    /// The shield's tint tells how long a parry still holds as food wears off, the outline
    /// shows while a plain block holds, the cross shows when the parry does not, and the
    /// timer counts down inside the warning window.
    public class ShieldIndicator : MonoBehaviour
    {
        /// Distance from the bar's centre down to the top of the shield.
        private const float BarOffset = 8f;

        private Character m_character;
        private Image m_outline;
        private Image m_shield;
        private Image m_cross;
        private TextMeshProUGUI m_timer;
        private float m_nextEvaluation;

        /// The last verdict written to the log.
        private Verdict m_logged;

        public void Init(Character c)
        {
            m_character = c;
            float size = ParrySenseConfig.IconSize.Value * (c.IsBoss() ? 1.5f : 1f);
            // The shield and outline sprites are padded around the shield itself.
            float canvas = size * ShieldIcons.CanvasScale;
            Vector2 centre = new Vector2(0f, -(BarOffset + size * 0.5f));
            // Created back to front: the outline behind the shield, the cross over it.
            m_outline = AddChild("ParrySense_outline", canvas, canvas, centre).AddComponent<Image>();
            m_shield = AddChild("ParrySense_shield", canvas, canvas, centre).AddComponent<Image>();
            m_cross = AddChild("ParrySense_cross", size, size, centre).AddComponent<Image>();
            // Beside the shield, to its right.
            m_timer = AddChild("ParrySense_timer", size * 3f, size, new Vector2(size * 2f, centre.y))
                .AddComponent<TextMeshProUGUI>();
            m_timer.fontSize = size * 0.75f;
            Show(false, false, false, false);
        }

        private GameObject AddChild(string name, float width, float height, Vector2 position)
        {
            GameObject child = new GameObject(name);
            RectTransform rect = child.AddComponent<RectTransform>();
            rect.SetParent(transform, false);
            rect.sizeDelta = new Vector2(width, height);
            rect.anchoredPosition = position;
            return child;
        }

        private void Show(bool shield, bool outline, bool cross, bool timer)
        {
            m_shield.gameObject.SetActive(shield);
            m_outline.gameObject.SetActive(outline);
            m_cross.gameObject.SetActive(cross);
            m_timer.gameObject.SetActive(timer);
        }

        void Update()
        {
            if (Time.time < m_nextEvaluation) return;
            m_nextEvaluation = Time.time + ParrySenseConfig.RefreshInterval.Value;

            Player player = Player.m_localPlayer;
            if (player == null || !ShieldIcons.Ready())
            {
                Show(false, false, false, false);
                return;
            }
            if (m_shield.sprite == null)
            {
                m_shield.sprite = ShieldIcons.Shield;
                m_outline.sprite = ShieldIcons.Outline;
                m_cross.sprite = ShieldIcons.Cross;
            }

            Verdict verdict = BlockMath.Evaluate(player, m_character);
            if (!verdict.HasBlockableAttack)
            {
                Show(false, false, false, false);
                return;
            }

            float window = ParrySenseConfig.WarnMinutes.Value * 60f;
            float parryLeft = FoodForecast.SecondsUntilBelow(player, verdict.ParryHealth);
            float blockLeft = FoodForecast.SecondsUntilBelow(player, verdict.BlockHealth);
            // Whole window or more left is 1; the tints run from there down to 0.
            float parryShare = parryLeft / window;
            if (parryLeft <= 0f)
                m_shield.color = ParrySenseConfig.HopelessColor.Value;
            else if (parryShare >= 0.5f)
                m_shield.color = Color.Lerp(ParrySenseConfig.WarnColor.Value, ParrySenseConfig.SafeColor.Value, parryShare * 2f - 1f);
            else
                m_shield.color = Color.Lerp(ParrySenseConfig.DangerColor.Value, ParrySenseConfig.WarnColor.Value, parryShare * 2f);
            m_outline.color = Color.Lerp(ParrySenseConfig.OutlineDangerColor.Value, ParrySenseConfig.OutlineSafeColor.Value, blockLeft / window);

            // The block's time while it holds, then the parry's.
            float left = blockLeft > 0f ? blockLeft : parryLeft;
            bool timer = ParrySenseConfig.ShowTimer.Value && left > 0f && left < window;
            if (timer)
            {
                int seconds = (int)left;
                m_timer.text = $"{seconds / 60}:{seconds % 60:00}";
            }
            Show(true, blockLeft > 0f, parryLeft <= 0f, timer);

            if (ParrySenseConfig.LogVerdicts.Value && !verdict.Equals(m_logged))
            {
                m_logged = verdict;
                ParrySensePlugin.Log.LogInfo(
                    $"{m_character.gameObject.name}: worst attack '{verdict.WorstAttack}' staggers for {verdict.WorstStaggerDamage:0.#}, "
                    + $"needs {verdict.BlockHealth:0.#} maximum health to block and {verdict.ParryHealth:0.#} to parry; "
                    + $"player has {player.GetMaxHealth():0.#}.");
            }
        }
    }
}
