/*
 * Groups the enums that choose a shape's kind, fill style, gradient form and axis, and a polygon
 * preset.
 */
namespace Shapes2D
{
    public enum ShapeType
    {
        Ellipse, Polygon, Rectangle, Triangle, Path
    }

    public enum FillType
    {
        None, MatchOutlineColor, SolidColor, Gradient, Grid, CheckerBoard, Stripes, Texture
    }

    public enum GradientType
    {
        Linear, Cylindrical, Radial
    }

    public enum GradientAxis
    {
        Horizontal, Vertical
    }
    public enum PolygonPreset
    {
        /// <summary>
        /// Custom is declared first, so it takes the underlying value zero and is the default for
        /// an unassigned field.
        /// </summary>
        Custom, Triangle, Diamond, Pentagon, Hexagon, Heptagon, Octagon, Nonagon, Decagon, Hendecagon, Dodecagon, Star, Arrow
    }
}
