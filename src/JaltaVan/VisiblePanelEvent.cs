/*
 * Sequencer event that shows or hides a UI panel through name-keyed delegate tables on the shared
 * SequenceDelegate. A panel with its own entry gets a dedicated handler, and any other name falls
 * back to a generic entry.
 */
using UnityEngine;

namespace JaltaVan
{
    [USequencerFriendlyName("Visible Panel")]
    [USequencerEvent("Custom Event/Visible Panel")]
    public class VisiblePanelEvent : USEventBase
    {
        public bool bShow;
        public string panelName;
        public int type;
        public string panelParams;

        public override void FireEvent()
        {
            if (bShow)
            {
              if(Instance.Get<SequenceDelegate>().mShowPanelDelegate.ContainsKey(panelName)){
                // Registered panels receive type and panelParams packed as an object array, for
                // example {2, "x"}.
                Instance.Get<SequenceDelegate>().mShowPanelDelegate[panelName](new object[]{ type, panelParams });
              }else{
                // Unregistered names go to the "CreatPanel" entry with only the name, so type and
                // panelParams are dropped.
                Instance.Get<SequenceDelegate>().mShowPanelDelegate["CreatPanel"](new object[]{ panelName });
              }
            }
            else
            {
                if (Instance.Get<SequenceDelegate>().mHidePanelDelegate.ContainsKey(panelName))
                {
                  // A dedicated hide handler gets an empty string, while the generic "HidePanel"
                  // entry is given the panel name.
                  Instance.Get<SequenceDelegate>().mHidePanelDelegate[panelName](string.Empty);
                }
                else
                {
                  Instance.Get<SequenceDelegate>().mHidePanelDelegate["HidePanel"](panelName);
                }
            }
        }

        public override void ProcessEvent(float deltaTime)
        {
        }
    }
}
