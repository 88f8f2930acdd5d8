/*
 * Plays a sound by calling the AudioWrapper method named in playMethod, optionally making it loop.
 */
using UnityEngine;

namespace BubbleReaper {
	public class PlayAudio : MonoBehaviour {

		public bool playOnAwake = false;
		public bool loop = false;
		[HideInInspector]
		public string playMethod;

		public void OnEnable() {
			if(playOnAwake) {
				playAudio();
			}
		}
		
		public void playAudio() {
			// playMethod must name a public static parameterless AudioWrapper method returning an
			// AudioSource; it is found by reflection and called without an instance.
			AudioSource audioSource = typeof(AudioWrapper).GetMethod(playMethod).Invoke(null, new object[]{}) as AudioSource;
			if (loop) {
				audioSource.loop = true;
			}
		}

	}

}
