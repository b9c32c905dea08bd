/*
 * UI anchor positions: the center or one of the four corners.
 */
using System;


using Object = UnityEngine.Object;

namespace JaltaVan
{
	public enum UIPosition
	{
		Center,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
	}
}
