/*
 * Sequencer event that sets a named component's enabled flag on the affected object or, when no
 * name is given, sets the whole object active or inactive.
 */
using UnityEngine;
using System;
using System.Reflection;

namespace JaltaVan
{
    [USequencerFriendlyName("Component Enable")]
    [USequencerEvent("Custom Event/Component Enable")]
    public class ComponentEnable : USEventBase
    {
        public string mComponetName; 
        public bool mComponentEnable;

        public override void FireEvent()
        {
            if (!string.IsNullOrEmpty(mComponetName))
            {
                Type t = Assembly.GetExecutingAssembly().GetType(mComponetName);
                // An unknown type or a component the object lacks is ignored without error.
                if (null != t && AffectedObject.GetComponent(t) != null)
                {
                    ((MonoBehaviour)AffectedObject.GetComponent(t)).enabled = mComponentEnable;
                }
            }
            else
            {
                // A null or empty name switches the GameObject itself rather than a component.
                AffectedObject.SetActive(mComponentEnable);
            }
        }

        public override void ProcessEvent(float deltaTime)
        {
        }
    }
}
