/*
 * Sequencer event that forwards movieName and bClickSkip to the shared movie-playing delegate when
 * fired.
 */
using UnityEngine;

namespace JaltaVan
{
    [USequencerFriendlyName("Visible Panel")]
    [USequencerEvent("Custom Event/PlayMovieEvent")]
    public class PlayMovieEvent : USEventBase
    {
        public string movieName;
        /// <summary>
        /// Passed through unchanged; the delegate decides what skipping means.
        /// </summary>
        public bool bClickSkip;

        public override void FireEvent()
        {
            Instance.Get<SequenceDelegate>().mPlayMovieDelegate(movieName, bClickSkip);
        }

        public override void ProcessEvent(float deltaTime)
        {
        }
    }
}
