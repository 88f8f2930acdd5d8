/*
 * Button on a locked feature that opens a popup telling the player how many more stars are needed.
 * On click it opens the popup into the top layer, and the builder fills in the star difference and
 * a suffix naming the locked feature.
 */
using BubbleReaper.AccountValuables;
using ModestPopupManager;
using UnityEngine;
using UnityEngine.UI;

namespace BubbleReaper {
	public class MoreStarsRequiredButton : MonoBehaviour {

		public enum LockType {
			laser, superspin, shop
		}

		public MoreStarsRequiredPopUp moreStarsRequiredPopUp;
		public ModestPopupManager.PopUpController popupController;
		public LockType lockType;

		public void Awake() {
			GetComponent<Button>().onClick.AddListener(onClick);
		}

		public void onClick() {
			popupController.openPopUpIntoExistingLayer(moreStarsRequiredPopUp, popUpBuilder);
		}

		/// <summary>
		/// The instance must be a MoreStarsRequiredPopUp; the as-cast gives null otherwise and the
		/// call throws.
		/// </summary>
		private void popUpBuilder(ModestPopUpInterface popUpInstance) {
			(popUpInstance as MoreStarsRequiredPopUp).preparePopUp(getStarDiff(), getMessageSuffix());
		}

		private string getMessageSuffix() {
			if(lockType == LockType.laser) {
				return "laser";
			}
			if (lockType == LockType.superspin) {
				return "superspin";
			}
			if (lockType == LockType.shop) {
				return "shop";
			}
			return string.Empty;
		}

		/// <summary>
		/// Laser and shop share one unlock threshold. For example, with a threshold of 10 and 7
		/// stars collected this returns 3; it goes negative if the player already has more stars
		/// than needed.
		/// </summary>
		private int getStarDiff() {
			int currentStarCount = PlayerPreferencesWrapper.getInstance().getStarTotalCount();
			if (lockType == LockType.laser || lockType == LockType.shop) {
				return AccountValuables.AccountValuables.laserAndShopUnlockStars - currentStarCount;
			}
			if(lockType == LockType.superspin) {
				return AccountValuables.AccountValuables.superspinUnlockStars - currentStarCount;
			}
			return 0;
		}

	}

}
