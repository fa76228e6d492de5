/// <summary>
/// Lists ten selectable properties: position and local position, each world and local axis, scale
/// and color.
/// </summary>
public enum LeanProp
{
	position,
	localPosition,
	x,
	y,
	z,
	localX,
	localY,
	localZ,
	scale,
	color
}
