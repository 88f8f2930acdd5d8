/*
 * Requests an ad through AdsInstance.ShowAd each time the attached object is enabled.
 */
using UnityEngine;

namespace Assets.Main.src.app.components.ads
{
	public class AdRequestOnEnable:MonoBehaviour
	{
		private void OnEnable()
		{
			AdsInstance.ShowAd ();
		}

	}
}
