/*
 * Tweens the shared background material's _Color to the next BG_Colors entry over four seconds,
 * wrapping to the first after the last; Awake starts the material at white.
 */
using UnityEngine;
using DG.Tweening;

namespace CannonRun
{
    public class GraphicsManager : Singleton<GraphicsManager>
    {
        public Color[] BarrelColors;
        public Color[] FruitColors;
        public Material BG_Material;
        public Color[] BG_Colors;
        private int m_currentColorIndex = 0;

        public void ChangeBGColors()
        {
            var dstColor = BG_Colors[m_currentColorIndex];
            BG_Material.DOColor(dstColor, "_Color", 4.0f).SetEase(Ease.InQuad);
            m_currentColorIndex = m_currentColorIndex < BG_Colors.Length-1 ? m_currentColorIndex + 1 : 0;
        }

        private void Awake()
        {
            BG_Material.color = Color.white;
        }
    }
}
