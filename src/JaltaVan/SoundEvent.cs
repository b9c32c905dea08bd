/*
 * Sequencer event that hands bSex and the soundIds array to the shared delegate, choosing the play
 * or stop callback by bPlay.
 */
using UnityEngine;

namespace JaltaVan
{
    [USequencerFriendlyName("Sound")]
    [USequencerEvent("Custom Event/Sound")]
    public class SoundEvent : USEventBase
    {
        public bool bPlay;
        public bool bSex;
        /// <summary>
        /// The whole array goes to one delegate call.
        /// </summary>
        public string[] soundIds;

        public override void FireEvent()
        {
            if (bPlay)
            {
                Instance.Get<SequenceDelegate>().mPlaySoundDelegate(bSex, soundIds);
            }
            else
            {
                Instance.Get<SequenceDelegate>().mStopSoundDelegate(bSex, soundIds);
            }
        }

        public override void ProcessEvent(float deltaTime)
        {
        }
    }
}
