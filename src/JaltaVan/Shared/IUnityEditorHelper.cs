/*
 * Declares editor helpers: adding and removing update callbacks, and testing whether a Unity
 * GameObject is a prefab.
 */
using System;


using UnityEngine;

namespace JaltaVan.Shared
{
	public interface IUnityEditorHelper
	{
		void AddUpdateListener(Action listener);
		void RemoveUpdateListener(Action listener);
	
		bool IsPrefab(GameObject testObject);
	}
}
