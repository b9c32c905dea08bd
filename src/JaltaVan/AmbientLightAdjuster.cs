/*
 * Pushes ambientLightColor into RenderSettings.ambientLight every frame, also while editing.
 */
using UnityEngine;

namespace JaltaVan
{
	[ExecuteInEditMode]
	public class AmbientLightAdjuster : MonoBehaviour {

		public Color ambientLightColor = Color.red;

		void Update () {
		
			RenderSettings.ambientLight = ambientLightColor;
		}
	}
}
