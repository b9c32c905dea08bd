/*
 * Holds an inspector-assigned reference to the quick go-to button.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerMainPanelObject : MonoBehaviour 
{
	public Button QuickGoto;
}
