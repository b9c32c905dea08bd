/*
 * UI layers from front to back: front, middle and back.
 */
using System;


using Object = UnityEngine.Object;

namespace JaltaVan
{
	public enum UILayer
	{
		Front,
		Middle,
		Back
	}
}
