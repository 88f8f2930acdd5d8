/*
 * Reports real seconds since the application started, ignoring time scale.
 */
using UnityEngine;

namespace BubbleReaper {
	public class SessionObserver : MonoBehaviour {

		public float getSessionTime() {
			return Time.realtimeSinceStartup;
		}
		
	}

}
