/*
 * Facade for the tutorial visuals: it shows and moves the pointer and highlighter, shows the
 * speech bubble, and answers which tutorial applies. Showing the pointer or speech bubble also
 * activates the helper's own object, and hiding the pointer deactivates it.
 */
using UnityEngine;
using BubbleReaper.AccountValuables;

namespace BubbleReaper {
	public class TutorialHelper : MonoBehaviour {

		public TutorialPointer tutorialPointer;
		public TutorialHighlighter tutorialHighlighter;
		public TutorialSpeechBubble tutorialSpeechBubble;

		public void showTutorialPointer(Vector2 position, Vector2 directionVector) {
			tutorialPointer.showPointer(position, directionVector);
			gameObject.SetActive(true);
		}

		/// <summary>
		/// The pointer and the highlighter are moved to the same point so they stay aligned.
		/// </summary>
		public void changeTutorialPointerPosition(Vector2 position) {
			tutorialPointer.changePosition(position);
			tutorialHighlighter.changePosition(position);
		}

		public void showTutorialHighlighter(Vector2 position) {
			tutorialHighlighter.highlightPoint(position);
		}

		/// <summary>
		/// Level indices start at zero, so index 0 is the first level and 1 the second.
		/// </summary>
		public bool isFirstLevelTutorial(int levelIndex) {
			return levelIndex == 0;
		}

		public bool isSecondLevelTutorial(int levelIndex) {
			return levelIndex == 1;
		}

		public bool isSuperspinTutorial() {
			AccountValuables.AccountValuables accountValuables = AccountValuables.AccountValuables.getInstance();
			return accountValuables.isBoosterSuperspinFirstTimeEverAvailable();
		}

		/// <summary>
		/// The laser tutorial applies only while the laser is unlocked and has never been used.
		/// </summary>
		public bool isLaserTutorial() {
			AccountValuables.AccountValuables accountValuables = AccountValuables.AccountValuables.getInstance();
			return accountValuables.isBoosterLaserUnlocked() && !accountValuables.isBoosterLaserUsedAtLeastOnce();
		}

		public void hideTutorialPointer() {
			tutorialPointer.endAnimation();
			tutorialHighlighter.endAnimation();
			gameObject.SetActive(false);
		}

		public void showTutorialSpeechBubble() {
			tutorialSpeechBubble.show();
			gameObject.SetActive(true);
		}

		private void hideTutorialSpeechBubble() {
			tutorialSpeechBubble.hide();
		}

		/// <summary>
		/// The pointer is hidden first, which deactivates this object, and then the speech bubble
		/// is hidden.
		/// </summary>
		public void hideAll() {
			hideTutorialPointer();
			hideTutorialSpeechBubble();
		}

	}

}
