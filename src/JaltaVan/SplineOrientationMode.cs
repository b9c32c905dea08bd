/*
 * Orientation modes along a spline: set by hand, facing a Transform, or looking ahead.
 */
using System;


using Object = UnityEngine.Object;

namespace JaltaVan
{
	public enum SplineOrientationMode
	{
		ManualOrientation,
		LookAtTransform,
		LookAhead,
	}
}
