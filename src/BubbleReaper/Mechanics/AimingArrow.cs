/*
 * Adapts an Arrow component to the aiming-object interface. The constructor instantiates the arrow
 * prefab, hidden, under the container. activate, deactivate and isActive toggle or read that
 * object's own active flag, and stretching always passes mirrorZ as false.
 */
using UnityEngine;
using UnityEngine.UI;
using BubbleReaper;

namespace BubbleReaper.Mechanics
{
	public class AimingArrow : AimingObject
	{
		private Arrow arrow;

		public AimingArrow(GameObject arrowPrefab, GameObject instanceContainer)
		{
			createArrowObject(arrowPrefab, instanceContainer);
		}

		public void strechArrow(Vector2 start, Vector2 tip)
		{
			arrow.strechArrow(start, tip, false);
		}

		private void createArrowObject(GameObject arrowPrefab, GameObject instanceContainer)
		{
			if(arrow != null)
			{
				return;
			}

			GameObject arrowContainer = GameObject.Instantiate(arrowPrefab, instanceContainer.transform);
			arrow = arrowContainer.GetComponent<Arrow>();
			arrowContainer.SetActive(false);
		}

		public void activate()
		{
			this.arrow.gameObject.SetActive(true);
		}

		public void deactivate()
		{
			this.arrow.gameObject.SetActive(false);
		}

		public bool isActive()
		{
			return this.arrow.gameObject.activeSelf;
		}
	}
}
