/*
 * Wraps one AdMob smart banner at the bottom of the screen, which InitBanner creates and hides and
 * which must exist before ShowBanner runs. Showing before the ad has loaded starts a load and
 * records the request, and the loaded callback then shows the banner.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

namespace Assets.Main.src.app.components.ads
{
	public class Banner
	{
		private BannerView m_Banner;
		private bool m_BannerLoaded;
		private float m_InitTime;
		/// <summary>
		/// Last requested visibility, read when a load finishes.
		/// </summary>
		private bool m_ShowBanner;


		public Banner()
		{
			m_InitTime = Time.time;
		}

		public void ShowBanner()
		{
			if (!CanShowBanner ()) {
				return;
			}

			if (!m_BannerLoaded) {
				LoadBanner ();
			} else {
				m_Banner.Show();
			};

			m_ShowBanner = true;

		}

		public void HideBanner()
		{
			if (m_Banner != null) {
				m_Banner.Hide ();
			}
			m_ShowBanner = false;
		}

		public void InitBanner()
		{
			if (m_Banner == null) {
				m_Banner = new BannerView ("YOUR_ADMOB_BANNER_ID", AdSize.SmartBanner, AdPosition.Bottom);
				m_Banner.OnAdLoaded += AdMobBannerLoaded;
				m_Banner.OnAdClosed += this.AdMobBannerClosed;
				m_Banner.Hide ();
			}
		}

		public void AdMobBannerLoaded(object sender, EventArgs args)
		{
			m_BannerLoaded = true;
			if (m_ShowBanner) {
				m_Banner.Show();
			}
		}

		public void AdMobBannerClosed(object sender, EventArgs args)
		{
			// Marking it unloaded makes the next ShowBanner request a new ad.
			m_BannerLoaded = false;
		}

		public int BannerSize()
		{
			if (m_Banner == null) {
				return 0;
			};

			// Thresholds scale by dpi/160; at 320 dpi, a 1280-pixel height exceeds 800 but not
			// 1440, giving 50*2=100 pixels.
			if (Screen.height <= 400 * (Screen.dpi / 160 )) {
				return Mathf.RoundToInt (32 * Screen.dpi / 160);
			}

			if (Screen.height <= 720 * (Screen.dpi / 160 )) {
				return Mathf.RoundToInt (50 * Screen.dpi / 160);
			}

			return Mathf.RoundToInt (90 * Screen.dpi / 160);



		}

		/// <summary>
		/// IsBannerEnabled returns true and IsBannerSaveZone returns false, so this returns true.
		/// </summary>
		public bool CanShowBanner()
		{
			if (!IsBannerEnabled ()) {
				return false;
			}

			if (IsBannerSaveZone ()) {
				return false;
			}

			return true;
		}

		public bool IsBannerSaveZone()
		{
			return false;

		}

		public static bool IsBannerEnabled()
		{
			return true;
		}

		private void LoadBanner()
		{
			m_BannerLoaded = false;
			AdRequest request = new AdRequest.Builder ().AddTestDevice("YOUR_TEST_DEVICE_ID").Build();
			
			m_Banner.LoadAd (request);
		}
	}
}
