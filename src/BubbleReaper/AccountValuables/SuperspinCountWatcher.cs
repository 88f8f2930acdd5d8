/*
 * Writes the account's current superspin count into a text label whenever refreshValue is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BubbleReaper.AccountValuables {
	public class SuperspinCountWatcher : AbstractValuableWatcher {

		public Text countText;

		public override void refreshValue() {
			countText.text = string.Empty + accountValuables.getSuperspin();
		}

	}

}
