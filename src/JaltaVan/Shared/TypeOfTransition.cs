/*
 * Transition kinds: a cut, a dissolve, or a wipe in one of four directions.
 */
using System;


using Object = UnityEngine.Object;

namespace JaltaVan.Shared
{
	public enum TypeOfTransition
	{
		Cut,
		Dissolve,
		WipeLeft,
		WipeRight,
		WipeUp,
		WipeDown
	}
}
