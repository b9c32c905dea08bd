/*
 * Static helpers that read and set a GameObject's own active flag.
 */
using UnityEngine;

namespace JaltaVan
{
	public class USGameObjectUtils
	{
        public static void ToggleObjectActive(GameObject GO)
        {
            // Toggles from activeSelf, so a child under an inactive parent still flips its own
            // flag.
            GO.SetActive(!IsObjectActive(GO));
        }
        public static void SetObjectActive(GameObject GO, bool active)
        {
            GO.SetActive(active);
        }
        public static bool IsObjectActive(GameObject GO)
        {
            return GO.activeSelf;
        }
    }
}
