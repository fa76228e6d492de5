using UnityEngine;
using UnityEngine.UI;

namespace EvvoRio.BestFit.Extens
{
    public static class RectTransformExtensions
    {
        /// <summary>
        /// Rebuilds the layout of this rect now (e.g. a speech bubble after its text changed).
        /// </summary>
        public static void ForceRebuildLayout(this RectTransform rect)
        {
            if (rect == null) return;
            LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
        }
    }
}
