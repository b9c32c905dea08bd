/*
 * Sequencer event that finds a component type by name through reflection, then either adds it to
 * the affected object or disables that object's existing instance. With bDisableCamera set, the
 * same type on the main camera is switched the opposite way: off when adding and on when removing.
 */
using UnityEngine;
using System;
using System.Reflection;

namespace JaltaVan
{
    [USequencerFriendlyName("Component Add")]
    [USequencerEvent("Custom Event/Component Add")]
    public class ComponentAdd : USEventBase
    {
        public string mComponetName;
        public bool bAdd;
        public bool bDisableCamera = true;

        public override void FireEvent()
        {
            if (!string.IsNullOrEmpty(mComponetName))
            {
                // Only types in this assembly are found, and the name must include the namespace,
                // such as "JaltaVan.X"; an unknown name does nothing.
                Type t = Assembly.GetExecutingAssembly().GetType(mComponetName);
                if (null != t)
                {
                    if (bDisableCamera && Camera.main != null && Camera.main.GetComponent(t) != null)
                    {
                        ((MonoBehaviour)Camera.main.GetComponent(t)).enabled = !bAdd;
                    }
                    if (bAdd)
                    {
                        // AddComponent runs on every fire, so firing twice adds a second instance
                        // unless the type forbids duplicates.
                        AffectedObject.AddComponent(t);
                    }
                    else
                    {
                        // Removing only disables the component; it stays attached and can be
                        // enabled again later.
                        if (AffectedObject.GetComponent(t) != null)
                        {
                            ((MonoBehaviour)AffectedObject.GetComponent(t)).enabled = false;
                        }
                    }
                }
            }
        }

        public override void ProcessEvent(float deltaTime)
        {
        }
    }
}
