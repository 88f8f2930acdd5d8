/*
 * Serves banner and interstitial ads through static methods once a scene instance has run Start,
 * which loads the persisted removal flag, shows the banner and preloads two interstitials. ShowAd
 * is gated by a 60-second startup countdown kept in Update, by the removal flag and by a timed
 * chance, then tries ad sources in a fixed fallback order.
 */
using Assets.Main.src.app.components.ads;
using Assets.NordeDor.Unity.Framework.Utils;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsInstance:MonoBehaviour
{
	const string UNIQ_TIME_ID = "sanceInTimeId";
	public static string APP_ID = "YOUR_ADMOB_APP_ID";

	private static Banner m_banner;
	private static AdMobInterest m_interestFloor;
	private static AdMobInterest m_interest;
	/// <summary>
	/// Read from PlayerPrefs key RemoveAds, where 1 means ads are removed.
	/// </summary>
	private static bool m_AdsRemoved;

	/// <summary>
	/// Seconds left before ShowAd may show anything; set to 60 in Start and lowered by each frame's
	/// delta time.
	/// </summary>
	private static float m_SaveZone;

	// Use this for initialization
	void Start ()
	{
		MobileAds.Initialize(APP_ID);

		m_AdsRemoved = PlayerPrefs.GetInt ("RemoveAds", 0) == 1;

		m_banner = new Banner ();


		m_banner.InitBanner ();
		ShowBanner ();


		m_interestFloor = new AdMobInterest("YOUR_ADMOB_FLOOR_INTERSTITIAL_ID");
		m_interest = new AdMobInterest("YOUR_ADMOB_INTERSTITIAL_ID");
		m_interestFloor._Load ();
		m_interest._Load ();

		m_SaveZone = 60;



	}

	public static void ShowAd(bool exitGame=false)
	{
		var prob = 90;
		if (exitGame) {
			prob = 20;
		}
		// This runs before the guards below, so the event is tracked even while ads are removed or
		// the countdown is running.
		if (Randomizer.SanceInTime ("uniqTrackId775", prob, 1, false)) {
			BubbleReaper.GoogleAnalyticsWrapper.Instance.TrackEvent ("AdsImpression", "-", "-");
		}
			
		if (m_SaveZone > 0) {
			return;
		}

		if (m_interest == null) {
			return;
		}

		if (m_AdsRemoved) {
			return;
		}



		//se aplica solo si hay más del x% de prob que el tiempo haya pasado
		if (Randomizer.SanceInTime (UNIQ_TIME_ID, prob, 1)) {

			bool shown=true;

			Log.Debug("=====================================================================================");

			//primer prueba con google admob
			shown = m_interestFloor._Show();

			//va por unity ads
			if (!shown) {
				// Unity Ads is tried only when the floor interstitial was not ready; in that case
				// _Show has already started a reload.
				shown = Advertisement.IsReady ("video");
				if (shown) {
					Advertisement.Show ("video");
				}
			}

			//ultima opcion google admob
			if (!shown) {
				shown = m_interest._Show();
			}

			//por fin se mostro, abria video!!
			if (shown) {
				// The time gate is expired only after some source showed an ad; if none did, the
				// gate is left as it was.
				Randomizer.SanceInTimeSetExpired(UNIQ_TIME_ID);
			}


				


		}
	}

	public static void ShowBanner()
	{
		Log.Debug ("SHOW BANNER");

		if (m_AdsRemoved) {
			return;
		}

		if (m_banner == null) {
			return;
		}

		m_banner.ShowBanner();

	}

	public static void HideBanner()
	{
		Log.Debug ("HIDE BANNER");
		if (m_banner == null) {
			return;
		}

		m_banner.HideBanner ();
	}

	public static void RemoveAds()
	{
		PlayerPrefs.SetInt ("RemoveAds", 1);
		PlayerPrefs.Save ();
		HideBanner ();

		m_AdsRemoved = true;
	}

	void Update()
	{
		m_SaveZone -= Time.deltaTime;
	}
}
