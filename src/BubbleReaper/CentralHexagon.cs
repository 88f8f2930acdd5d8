/*
 * Central hexagon of the board: plays its break animation and particles and shows how many
 * imprisoned stars are active. The last instance to wake or be enabled is kept in the static
 * Instance.
 */
using UnityEngine;

namespace BubbleReaper {
	public class CentralHexagon : MonoBehaviour {

		public Animation breakAnimation;
		public ParticleSystem breakAnimationParticles;

		public GameObject[] imprisonedStars;
		public ParticleSystem recievedStarParticles;

		public static CentralHexagon Instance = null;

		public void Awake() {
			Instance = this;
		}

		private void OnEnable() {
			Instance = this;
		}

		public void breakHexagon() {
			breakAnimationParticles.Play();
			breakAnimation.Play();
		}

		/// <summary>
		/// count must not exceed imprisonedStars.Length or the first loop indexes past the array;
		/// stars below count are shown, the rest hidden, and particles play only for two or more
		/// stars.
		/// </summary>
		public void showImprisonedStars(int count) {
			for(int i = 0; i < count; i++) {
				imprisonedStars[i].SetActive(true);
			}
			for(int i = count; i < imprisonedStars.Length; i++) {
				imprisonedStars[i].SetActive(false);
			}
			if(count > 1) {
				recievedStarParticles.Play();
			}
		}

	}

}
