namespace EvvoRio.BestFit.Utils
{
    public static class EnumUtils
    {
        /// <summary>
        /// The point of a rect that stays in place when it is resized.
        /// </summary>
        public enum PivotPoint
        {
            Center,
            Top,
            Bottom,
            Left,
            Right,
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight
        }
    }
}
