/*
 * Arrow that points at a tutorial target. It is placed at a position, rotated to face a direction,
 * and can ask the helper to highlight where it stands.
 */
using UnityEngine;

namespace BubbleReaper {
	public class TutorialPointer : MonoBehaviour {

		public TutorialHelper tutorialHelper;	// mainly to use the highlighting methods

		public void showPointer(Vector2 position, Vector2 directionVector) {
			changePosition(position);
			// The z angle is the angle between the direction and up, as given by
			// Utilities.getVectorAngle, plus 90 degrees.
			transform.eulerAngles = new Vector3(transform.rotation.x, transform.rotation.y, Utilities.getVectorAngle(directionVector, Vector2.up) + 90);
			gameObject.SetActive(true);
		}

		public void changePosition(Vector2 position) {
			transform.position = position;
		}

		public void endAnimation() {
			gameObject.SetActive(false);
		}

		public void showHighlighter() {
			tutorialHelper.showTutorialHighlighter(transform.position);
		}

	}

}
