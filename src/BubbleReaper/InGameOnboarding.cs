/*
 * Keeps the booster and shop buttons in step with what the account has unlocked. Each refresh
 * reads the unlock flags and shows either the usable button or its locked counterpart, so exactly
 * one of each pair is active. The laser, superspin and shop groups are rebuilt in turn.
 */
using UnityEngine;
using BubbleReaper.AccountValuables;
using BubbleReaper.WheelEngine;

namespace BubbleReaper {
	public class InGameOnboarding : AbstractValuableWatcher {

		public GameObject shopOpenLaserButton;
		public GameObject shopOpenSuperspinButton;
		public GameObject laserButton;
		public GameObject laserButtonLocked;
		public GameObject superspinButton;
		public GameObject superspinButtonLocked;
		public GameObject shopButton;
		public GameObject shopButtonLocked;

		public override void refreshValue() {
			rebuildLaserState();
			rebuildSuperspinState();
			rebuildShopState();
		}

		private void rebuildLaserState() {
			// When the laser is unlocked, the shop's laser entry and the laser button are shown
			// and the locked laser button is hidden; otherwise the reverse.
			bool shouldBeEnabled = accountValuables.isBoosterLaserUnlocked();
			ensureProperState(shopOpenLaserButton, shouldBeEnabled);
			ensureProperState(laserButton, shouldBeEnabled);
			ensureProperState(laserButtonLocked, !shouldBeEnabled);
		}

		private void rebuildSuperspinState() {
			bool shouldBeEnabled = accountValuables.isBoosterSuperspinUnlocked();
			ensureProperState(shopOpenSuperspinButton, shouldBeEnabled);
			ensureProperState(superspinButton, shouldBeEnabled);
			ensureProperState(superspinButtonLocked, !shouldBeEnabled);
		}

		private void rebuildShopState() {
			// The shop has no flag of its own: it is shown or locked by the laser unlock flag.
			bool shouldBeEnabled = accountValuables.isBoosterLaserUnlocked();
			ensureProperState(shopButton, shouldBeEnabled);
			ensureProperState(shopButtonLocked, !shouldBeEnabled);
		}

		private void ensureProperState(GameObject gameObject, bool shouldBeEnabled) {
			if (gameObject.activeSelf == shouldBeEnabled) {
				return; // Nothing is to be done
			}
			gameObject.SetActive(shouldBeEnabled);
		}

	}

}
