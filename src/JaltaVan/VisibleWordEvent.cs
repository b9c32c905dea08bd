/*
 * Sequencer event that asks the shared SequenceDelegate to show the word panel for talkId.
 */
using UnityEngine;

namespace JaltaVan
{
    [USequencerFriendlyName("Visible Word")]
    [USequencerEvent("Custom Event/Visible Word")]
    public class VisibleWordEvent : USEventBase
    {
        public string talkId;
        public override void FireEvent()
        {
            Instance.Get<SequenceDelegate>().ShowWordPanel(talkId);
        }

        /// <summary>
        /// Firing only shows the panel; this event has no hide path.
        /// </summary>
        public override void ProcessEvent(float deltaTime)
        {
        }
    }
}
