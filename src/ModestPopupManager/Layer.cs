/*
 * One stacking level of popups. Popups added here are parented to the layer, initialised with it,
 * filled in by the builder, recorded and then activated. Destroying the layer closes every popup,
 * newest first, before removing its own game object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ModestPopupManager {
	public class Layer : MonoBehaviour {

		private List<ModestPopUpInterface> popUps = new List<ModestPopUpInterface>();

		public void addPopUp(ModestPopUpInterface popUpInstance, PopUpBuilderDelegate builder) {
			MonoBehaviour popup = popUpInstance as MonoBehaviour;
			// false keeps the popup's local layout instead of its world position.
			popup.transform.SetParent(this.transform, false);

			// The popup learns its layer before the builder runs, so the builder can already use
			// it.
			popUpInstance.popUpInit(this);

			builder(popUpInstance);

			popUps.Add(popUpInstance);
			popup.gameObject.SetActive(true);
		}

		public int getPopUpCount() {
			return popUps.Count;
		}

		public void closePopUp(ModestPopUpInterface popUpInstance) {
			closePopUpInner(popUpInstance);
			popUps.Remove(popUpInstance);
		}

		public void closePopUpInner(ModestPopUpInterface popUpInstance) {
			popUpInstance.destroyPopUp();
		}

		/// <summary>
		/// Closes all the popups and the underlay itself and destroys it.
		/// </summary>
		public void destroyLayer() {
			// Each close removes the last entry, so the loop ends once the list is empty.
			while (popUps.Count > 0) {
				closePopUp(popUps[popUps.Count - 1]);
			}
			Destroy(this.gameObject);
		}

	}

}
