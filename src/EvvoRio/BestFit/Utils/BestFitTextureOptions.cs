/*
 * Holds fitting settings as plain public fields with defaults and no behavior. Every flag starts
 * false, the reduction percentage starts at 0 and the size percentage starts at 100.
 */
using EvvoRio.BestFit.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace EvvoRio.BestFit.Utils
{
    public class BestFitTextureOptions
    {
        public EnumUtils.PivotPoint pivotPoint;
        public bool envelopeParent = false;
        public bool fitInParent = false;
        public bool fitInParentIgnoreWidth = false;
        public bool fitInParentShouldReduce = false;
        public float fitInParentReducePercentageValue = 0f;
        public float textureSizePercentageScaleValue = 100f;
        public bool lockWidth = false;
        public bool lockHeight = false;
    }
}
