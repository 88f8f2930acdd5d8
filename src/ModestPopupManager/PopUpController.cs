using System.Collections.Generic;
using UnityEngine;

namespace ModestPopupManager {
	/// <summary>
	/// Used to handle multiple popups stacked on top of each other.
	/// 
	/// Each layer can hold its own underlay between the game's main interface and the popups opened into that layer.
	/// </summary>
	public class PopUpController : MonoBehaviour {

		public GameObject defaultUnderlayPrefab;
		public Layer layerPrefab;

		/// <summary>
		/// Ordered bottom to top; the last entry receives new popups.
		/// </summary>
		private List<Layer> openedLayers = new List<Layer>();	// Used to open the popups

		#region openPopUp

		public ModestPopUpInterface openPopUp(ModestPopUpInterface popUp) {
			return openPopUp(popUp, dummyDelegate);
		}

		public ModestPopUpInterface openPopUp(ModestPopUpInterface popUp, PopUpBuilderDelegate builder) {
			return openPopUp(popUp, builder, defaultUnderlayPrefab);
		}

		public ModestPopUpInterface openPopUp(ModestPopUpInterface popUp, PopUpBuilderDelegate builder, GameObject underlayPrefab) {
			Layer layer = createLayer(underlayPrefab);
			return openPopUpIntoExistingLayer(popUp, layer, builder);
		}

		public ModestPopUpInterface openPopUpWithoutUnderlay(ModestPopUpInterface popUp, PopUpBuilderDelegate builder) {
			return openPopUp(popUp, builder, null);
		}

		#endregion

		#region openPopUpIntoExistingLayer

		public ModestPopUpInterface openPopUpIntoExistingLayer(ModestPopUpInterface popUp) {
			Layer layer = ensureTopLayer();
			return openPopUpIntoExistingLayer(popUp, layer, dummyDelegate);
		}

		public ModestPopUpInterface openPopUpIntoExistingLayer(ModestPopUpInterface popUp, Layer layer) {
			return openPopUpIntoExistingLayer(popUp, layer, dummyDelegate);
		}

		public ModestPopUpInterface openPopUpIntoExistingLayer(ModestPopUpInterface popUp, PopUpBuilderDelegate builder) {
			Layer layer = ensureTopLayer();
			return openPopUpIntoExistingLayer(popUp, layer, builder);
		}

		public ModestPopUpInterface openPopUpIntoExistingLayer(ModestPopUpInterface popUp, Layer layer, PopUpBuilderDelegate builder) {
			ModestPopUpInterface popUpInstance = popUp.createPopUpInstance();
			layer.addPopUp(popUpInstance, builder);
			return popUpInstance;
		}

		#endregion

		/// <summary>
		/// No-op builder for callers that have nothing to set up.
		/// </summary>
		private void dummyDelegate<T>(T popUpInstance) {
			// When no delegate is given to the opener, the data can still be entered
		}

		private Layer ensureTopLayer() {
			if(openedLayers.Count > 0) {
				return openedLayers[openedLayers.Count - 1];
			} else {
				return createLayer();
			}
		}

		/// <summary>
		/// Closes all popups in the hierarchy from the popUpInstanceLayer and above and removes the references.
		/// </summary>
		public void closePopUpLayer(Layer popUpInstanceLayer) {
			int layerStartIndex = openedLayers.IndexOf(popUpInstanceLayer);

			// A layer that is already closed or unknown is ignored.
			if (layerStartIndex < 0)
				return; // already closed

			// Everything from the given layer up to the top is destroyed, then dropped from the
			// list in one go.
			int currentLayerIndex = openedLayers.Count;
			for (int i = layerStartIndex; i < currentLayerIndex; i++) {
				openedLayers[i].destroyLayer();
			}
			openedLayers.RemoveRange(layerStartIndex, currentLayerIndex - layerStartIndex);
		}

		public void closeAllPopUpLayers() {
			if(openedLayers.Count > 0) {
				closePopUpLayer(openedLayers[0]);
			}
		}
			
		public void closeCurrentPopUpLayer() {
			if(openedLayers.Count > 0) {
				closePopUpLayer(openedLayers[openedLayers.Count-1]);
			}
		}

		public void closePopUp(ModestPopUpInterface popUp) {
			Layer layer = popUp.getLayer();
			if(layer == null) {
				// Top-layer popup instance
				popUp.destroyPopUp();
				return;
			}
			if(layer.getPopUpCount() > 1) {
				layer.closePopUp(popUp);
				return;
			}
			// Delete the whole layer and backwards if the last popup in the layer should be closed.
			closePopUpLayer(layer);
		}

		/// <summary>
		/// Creates a new plain layer without any underlay and puts it on top of the opened layers.
		/// </summary>
		public Layer createLayer() {
			Layer layerInstance = Object.Instantiate(layerPrefab, transform);
			// Named by its one-based position in the stack when created.
			layerInstance.gameObject.name = "layer" + (openedLayers.Count + 1);
			layerInstance.gameObject.SetActive(true);
			layerInstance.transform.localScale = Vector3.one;
			openedLayers.Add(layerInstance);

			return layerInstance;
		}

		/// <summary>
		/// Create a new layer and include the specified underlay prefab as the underlay prefab itself.
		/// </summary>
		public Layer createLayer(GameObject underlayPrefab) {
			Layer layerInstance = createLayer();

			if (underlayPrefab != null) {
				GameObject underlay = Object.Instantiate(underlayPrefab, layerInstance.transform);
				underlay.name = "Underlay";
				underlay.transform.localScale = Vector3.one;
				underlay.SetActive(true);
			}

			return layerInstance;
		}

		public int getOpenedLayerCount() {
			return openedLayers.Count;
		}

	}

}
