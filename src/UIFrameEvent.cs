/*
 * Forwards an animation-end event to UIAniOverAntion, doing nothing when it is unassigned.
 */
using System;
using UnityEngine;
using Object = System.Object;

public class UIFrameEvent : MonoBehaviour
{
    public Action UIAniOverAntion;
    
    public void OnUIAniOver()
    {   
        if (UIAniOverAntion != null)
        {
            UIAniOverAntion();
        }
    }
}
