namespace ModestPopupManager {
	/// <summary>
	/// A pop-up the PopUpController can open: it makes its own instance, is told its layer and
	/// destroys itself on close.
	/// </summary>
	public interface ModestPopUpInterface {
		void popUpInit(Layer layer);
		void destroyPopUp();
		Layer getLayer();
		ModestPopUpInterface createPopUpInstance();
	}
}
