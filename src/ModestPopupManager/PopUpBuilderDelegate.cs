namespace ModestPopupManager {
	/// <summary>
	/// Sets up a fresh pop-up instance after it is put in its layer and before it is shown.
	/// </summary>
	public delegate void PopUpBuilderDelegate(ModestPopUpInterface popUpInstance);
}
