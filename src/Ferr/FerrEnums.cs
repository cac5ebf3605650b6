using UnityEngine;

namespace Ferr
{
	public enum DataStringType
	{
		Ordered,
		Named
	}
}

/// <summary>
/// Ferr2D_CapColliderType is for handling how edges between splines are built.
/// </summary>
public enum Ferr2D_CapColliderType
{
	/// <summary>
	/// Means that the divinding point between splines is presented simply as a rectangle.
	/// </summary>
	Rectangle,
	/// <summary>
	/// Means that the divinding point is made of a circle.
	/// </summary>
	Circle,
	/// <summary>
	/// Means that the divinding point is smoothed out between the previously connected spline edge, and the newly established spline edge.
	/// </summary>
	Connected,
	/// <summary>
	/// Means that the intersecting spline edges smoothly blend together, but will not make areas concave.
	/// May result in fewer collider points over 'Connected'.
	/// </summary>
	ConnectedSharp,
	/// <summary>
	/// Means that the collision is simplified, but the edges intersect at fixed points.
	/// May result in fewer collider points over 'Connected', and 'ConnectedSharp'
	/// </summary>
	IntersectionSharp,
	/// <summary>
	/// Means that the intersection between splines is exactly on the edge tops, treating the spline edges as infinite.
	/// </summary>
	IntersectionTop,
	/// <summary>
	/// Means that the intersection between splines is singular, and occurs at where the edges of each spline connect.
	/// </summary>
	IntersectionEdge,
}

public enum Ferr2D_SectionMode
{
	Normal,
	Invert,
	None,
}

public enum Ferr2DT_FillMode
{
	// Fill is below/left/right/above
	Closed,
	// Uses the skirt for the fill mode. Useful for empty sections, or horizontal patterning.
	Skirt,
	// Gap, for creating noncontinuous terrain.
	None,
	// Externally inverted fill (edge top, skirt bottom)
	InvertedClosed,
	// Only fill, good for underwater areas.
	FillOnlyClosed,
	/// <summary>
	/// Listed last, so it is the only fill mode that can be added after without shifting values.
	/// </summary>
	FillOnlySkirt,
}

public enum Ferr2DT_ColorType
{
	SolidColor,
	Gradient,
	DistanceGradient,
	PreserveVertColor
}

public enum Ferr2DT_TerrainDirection
{
	Top,
	Left,
	Right,
	Bottom,
	/// <summary>
	/// None is 100, not 4. The four directions stay 0 to 3, and None cast to int is far outside
	/// that range.
	/// </summary>
	None = 100
}

public enum Ferr2D_ColliderMode
{
	/// <summary>
	/// None is 0, so an unset collider mode builds no collider type.
	/// </summary>
	None,
	Polygon2D,
	Edge2D,
	Mesh3D
}

public interface Ferr2D_IPath
{
	void Build(bool aFullRebuild);
}

namespace Ferr
{
	/// <summary>
	/// I gave the interface an extra method so it wouldn't have to ask each
	/// object if it was the right type.
	/// </summary>
	public interface IBlendPaintable
	{
		void OnPainterSelected(IBlendPaintType aPainter);
		void OnPainterUnselected(IBlendPaintType aPainter);
	}
}
