/*
 * Sequencer event that shows the dialog panel for talkId or hides it, depending on bShow.
 */
using UnityEngine;

namespace JaltaVan
{
    [USequencerFriendlyName("Visible Dialog")]
    [USequencerEvent("Custom Event/Visible Dialog")]
    public class VisibleDialogEvent : USEventBase
    {
        public bool bShow;
        public string talkId;

        public override void FireEvent()
        {
            if (bShow)
            {
                Instance.Get<SequenceDelegate>().ShowDailogPanel(talkId);
            }
            else
            {
                // talkId is not used when hiding, since the hide call takes no argument.
                Instance.Get<SequenceDelegate>().HideDailogPanel();
            }
        }

        public override void ProcessEvent(float deltaTime)
        {
        }
    }
}
