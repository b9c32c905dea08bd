/*
 * Spline kinds: straight line, quadratic and cubic Bézier, and Catmull-Rom.
 */
using System;


using Object = UnityEngine.Object;

namespace JaltaVan
{
	public enum SplineType
	{
		StraightLine,
		QuadraticBezier,
		CubicBezier,
		CatmullRom,
	}
}
