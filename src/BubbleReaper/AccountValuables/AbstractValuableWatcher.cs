using UnityEngine;

namespace BubbleReaper.AccountValuables {
	/// <summary>
	/// Shows an account value: while enabled it is registered with AccountValuables, refreshed at
	/// once and then after every change of the account.
	/// </summary>
	public abstract class AbstractValuableWatcher : MonoBehaviour {

		protected AccountValuables accountValuables;

		public abstract void refreshValue();

		public void OnEnable() {
			accountValuables = AccountValuables.getInstance();
			accountValuables.registerWatcher(this);
			refreshValue();
		}

		public void OnDisable() {
			AccountValuables.getInstance().unregisterWatcher(this);
		}

	}

}
