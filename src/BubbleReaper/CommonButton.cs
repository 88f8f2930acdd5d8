/*
 * Plays the GUI click sound whenever the Button on the same object is clicked.
 */
using BubbleReaper.AccountValuables;
using ModestPopupManager;
using UnityEngine;
using UnityEngine.UI;

namespace BubbleReaper {
	public class CommonButton : MonoBehaviour {

		void Start() {
			GetComponent<Button>().onClick.AddListener(onClick);
		}

		private void onClick() {
			AudioWrapper.playGuiClick();
		}

	}

}
