using UnityEngine;

namespace BubbleReaper.Mechanics
{
	/// <summary>
	/// A visible aiming guide (arrow or laser) that Aiming stretches from the shooting spot to the
	/// pointer and shows or hides.
	/// </summary>
	public interface AimingObject
	{
		void strechArrow(Vector2 start, Vector2 tip);
		void activate();
		void deactivate();
		bool isActive();
	}
}
