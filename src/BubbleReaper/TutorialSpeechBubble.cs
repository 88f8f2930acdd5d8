using UnityEngine;

namespace BubbleReaper {
	/// <summary>
	/// The speech bubble of the second-level tutorial; it is seen only while the TutorialHelper
	/// container is active as well.
	/// </summary>
	public class TutorialSpeechBubble : MonoBehaviour {

		public void show() {
			gameObject.SetActive(true);
		}

		public void hide() {
			gameObject.SetActive(false);
		}

	}

}
