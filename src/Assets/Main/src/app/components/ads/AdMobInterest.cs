using System;
using Assets.External_Assets.Utils.time;
using GoogleMobileAds.Api;

namespace Assets.Main.src.app.components.ads
{
	/// <summary>
	/// Wraps one AdMob interstitial unit; after it closes, a reload is scheduled only if no ad is
	/// already loaded.
	/// </summary>
	public class AdMobInterest
	{
		InterstitialAd m_AdmobInterstitial;

		public AdMobInterest (string adUnitId)
		{
			m_AdmobInterstitial = new InterstitialAd(adUnitId);
			m_AdmobInterstitial.OnAdClosed += HandleInterstitialClosed;
		}

		/**
		 * Prueba si esta listo para mostrar
		 */
		public bool _IsReady()
		{
			return m_AdmobInterstitial.IsLoaded ();
		}

		/**
		 * Carga un video para mostrar
		 */
		public void _Load()
		{
			m_AdmobInterstitial.LoadAd(new AdRequest.Builder().Build());
		}

		/**
		 * Muestra el video, también carga uno nuevo
		 */
		public bool _Show()
		{
			if(_IsReady())
			{
				m_AdmobInterstitial.Show ();
				return true;
			}

			// When nothing was loaded, a load starts here so a later call can succeed; this call
			// still reports false.
			_Load ();
			return false;
		}

		/**
		 * Cuando se cierre el video, carga otro
		 */
		private void HandleInterstitialClosed(object sender, EventArgs e)
		{
			if (!_IsReady ()) {
				// The reload goes through CallBackManager with a delay of 5 rather than being
				// called directly inside the close event.
				CallBackManager.Instance.AddCallBack (5, delegate {
					_Load ();


				}, 0);

			}
		}
	}
}
