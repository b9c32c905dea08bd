/*
 * Plays an assigned sequence once, after delay seconds of accumulated frame time.
 */
using UnityEngine;

namespace JaltaVan
{
	public class AutoPlaySequence : MonoBehaviour 
	{
		public USSequencer sequence;
		public float delay = 1.0f;

		float currentTime = 0;
		bool hasPlayed = false;
		// Use this for initialization
		void Start () 
		{
			if(!sequence)
			{
				LogSystem.LogError("You have added an AutoPlaySequence, however you haven't assigned it a sequence", gameObject);
				return;
			}
		}
		
		// Update is called once per frame
		void Update () 
		{
			if(hasPlayed)
				return;

			currentTime += Time.deltaTime;

			if (currentTime >= delay)
			{
				if(sequence)
				{
					sequence.Play();
					// Setting hasPlayed makes Update return early, so Play runs only once; with no
					// sequence the timer keeps counting.
					hasPlayed = true;
				}
			}
		}
	}
}
