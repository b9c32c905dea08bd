/*
 * Sequencer event that, when fired, asks the shared SequenceDelegate to play or stop the
 * background sound named by soundID.
 */
using UnityEngine;

namespace JaltaVan
{
    [USequencerFriendlyName("ChangeBGSoundEvent")]
    [USequencerEvent("Custom Event/ChangeBGSoundEvent")]
    public class ChangeBGSoundEvent : USEventBase
    {
        public bool bPlay;
        public string soundID;

        public override void FireEvent()
        {
            // If no SequenceDelegate is registered, or it has no play delegate, firing does
            // nothing at all.
            if (Instance.Get<SequenceDelegate>() != null && Instance.Get<SequenceDelegate>().mPlayBGSoundDelegate != null)
            {
                if (bPlay)
                {
                    Instance.Get<SequenceDelegate>().mPlayBGSoundDelegate(soundID);
                }
                else
                {
                    Instance.Get<SequenceDelegate>().mStopBGSoundDelegate(soundID);
                }
            }
        }

        /// <summary>
        /// Nothing happens per frame; all work is in FireEvent.
        /// </summary>
        public override void ProcessEvent(float deltaTime)
        {
        }
    }
}
