/*
 * Holds sizing settings as plain public fields with defaults and no behavior. The width and height
 * flags start off, reduction amounts start at 0, and percentage scales and static sizes start at
 * 100.
 */
using UnityEngine;
using UnityEngine.UI;
using EvvoRio.BestFit.Utils;

namespace EvvoRio.BestFit.Utils
{
    public class BestFitParentOptions
    {
        /// <summary>
        /// With no initializer, this starts at the zero value of EnumUtils.PivotPoint.
        /// </summary>
        public EnumUtils.PivotPoint pivotPoint;
        public bool isStaticWidth = false;
        public bool isStaticHeight = false;
        public bool reduceFinalWidth = false;
        public bool reduceFinalHeight = false;
        public bool isReduceWidthStatic = false;
        public bool isReduceHeightStatic = false;
        public float reducedWidthStaticValue = 0f;
        public float reducedHeightStaticValue = 0f;
        public float reducedWidthPercentageValue = 0f;
        public float reducedHeightPercentageValue = 0f;
        public float percentageScale = 100f;
        /// <summary>
        /// Defaults to true, unlike every other flag here, which all start false.
        /// </summary>
        public bool scaleBothAxes = true;
        public float percentageScaleWidth = 100f;
        public float staticWidth = 100f;
        public float percentageScaleHeight = 100f;
        public float staticHeight = 100f;
    }
}
