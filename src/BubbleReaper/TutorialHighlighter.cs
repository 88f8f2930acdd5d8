/*
 * Circle that highlights a tutorial point; each showing resets its scale to zero.
 */
using UnityEngine;

namespace BubbleReaper {
	public class TutorialHighlighter : MonoBehaviour {

		public void highlightPoint(Vector2 point) {
			changePosition(point);
			transform.localScale = Vector3.zero;
			gameObject.SetActive(true);
		}

		public void changePosition(Vector2 position) {
			transform.position = position;
		}

		public void endAnimation() {
			gameObject.SetActive(false);
		}

	}

}
