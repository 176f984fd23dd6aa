/*
 * Drawing entity kinds numbered in declaration order, from ToolPath 0 to Point 29. Unsupported
 * sits in the middle at 16, not at the end, so later kinds such as Rapids 17 come after it.
 */
using System;

namespace Cam2d2.Bev5xV2
{
	internal enum EntityType
	{
		ToolPath,
		Contour,
		NurbsSurface,
		Mesh,
		Solid,
		Line,
		Arc,
		Circle,
		Ellipse,
		EllipseArc,
		LinearPath,
		CompositeCurve,
		Curve,
		BlockReference,
		Attribute,
		Quad,
		Unsupported,
		Rapids,
		Fixture,
		Solid3d,
		PlanarSurface,
		RevolvedSurface,
		TabulatedSurface,
		SphericalSurface,
		CylindricalSurface,
		ToroidalSurface,
		ConicalSurface,
		Surface,
		BevelSurface,
		Point
	}
}
