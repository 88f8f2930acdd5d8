/*
 * Turns mouse or touch input into a shot. Each frame, iterate checks the current bullet's flight
 * state. Only when that bullet is at rest does it hand control to processMouseInput, which shows
 * and stretches the aiming object while the button is held and fires on release. tipOfArrow keeps
 * the last pointer position, so an object swapped in through setAimingObject is drawn at the
 * current aim.
 */
using System;
using UnityEngine;
using BubbleReaper.BubbleBehaviours;

namespace BubbleReaper.Mechanics
{
	public class Aiming
	{
		private float shootingSpeed;
		private Vector2 shootingSpot;
		private float aimingMinimumY;
		private Action hideTutorial;
		private AimingObject aimingObject;
		private bool bubbleBreadcrumbEnabled;
		private Vector2 tipOfArrow;

		private bool aimingInProgress;

		public Aiming(Vector2 shootingSpot, float shootingSpeed, float aimingMinimumY, Action hideTutorial, AimingObject aimingObject, bool bubbleBreadcrumbEnabled)
		{
			this.shootingSpot = shootingSpot;
			this.aimingMinimumY = aimingMinimumY;
			this.hideTutorial = hideTutorial;
			this.shootingSpeed = shootingSpeed;
			this.aimingObject = aimingObject;
			this.bubbleBreadcrumbEnabled = bubbleBreadcrumbEnabled;
		}

		public bool processMouseInput(Bubble bullet)
		{
			// Read once up front so that a release clears aimingInProgress even when the pointer
			// ends below the minimum height and the method returns early.
			bool mouseButtonUp = Input.GetMouseButtonUp(0);
			if (mouseButtonUp)
			{
				aimingInProgress = false;
			}

			tipOfArrow = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// A pointer at or below shootingSpot.y + aimingMinimumY cancels aiming: the object is
			// hidden, and releasing there fires nothing.
			if (tipOfArrow.y <= shootingSpot.y + aimingMinimumY)
			{
				aimingObject.deactivate();
				return false;
			}

			// Shows the aiming object again when a drag that started earlier comes back above the
			// minimum height.
			if (aimingInProgress)
			{
				aimingObject.activate();
			}
			if(Utilities.isTouchClickButNotOverUi())
			{
				aimingInProgress = true;
				aimingObject.activate();
			}

			

			if(!aimingObject.isActive())
			{
				return false;
			}

			if (Input.GetMouseButton(0))
			{
				hideTutorial();
				aimingObject.strechArrow(shootingSpot, tipOfArrow);
				return false;
			}
			else if (mouseButtonUp)
			{
				aimingObject.deactivate();

				Vector3 clickPos = Input.mousePosition;
				clickPos.z = 0;
				clickPos = Camera.main.ScreenToWorldPoint(clickPos);

				shoot(bullet, clickPos);
				return true;
			}

			return false;
		}

		public aimingEvents iterate(Bubble bullet)
		{
			// Checks run in priority order. Mouse input is processed only when the bullet is not
			// landing and has zero velocity, so no new shot can start while one is in flight.
			if(bullet.getModule<BubbleFlying>().isBounceTresholdReached())
			{
				return aimingEvents.bounceTresholdReached;
			}

			bool isLanding = bullet.hasModuleActive<BubbleFlying>() && bullet.getModule<BubbleFlying>().isLanding();
			bool behindTheShootingBorder = isLanding && !bullet.getModule<BubbleFlying>().hasLeftTheShootingBorder;
			if(behindTheShootingBorder)
			{
				return aimingEvents.shootingSpotBreached;
			}

			if(isLanding)
			{
				return aimingEvents.bulletLanding;
			}

			if(bullet.rigidBody.velocity != new Vector2(0, 0))
			{
				return aimingEvents.bulletMoving;
			}

			if(processMouseInput(bullet))
			{
				return aimingEvents.shoot;
			}

			return aimingEvents.plain;
		}

		public void setAimingObject(AimingObject aimingObject)
		{
			this.aimingObject = aimingObject;
			aimingObject.strechArrow(shootingSpot, tipOfArrow);
		}

		private void shoot(Bubble bullet, Vector2 shootDirection)
		{
			Vector2 vector = (shootDirection - (Vector2)bullet.transform.position).normalized * shootingSpeed;
			if (bubbleBreadcrumbEnabled)
			{
				bullet.GetComponent<Effects.BubbleBreadcrumbSpore>().enabled = true;
			}
			bullet.shoot(vector, shootDirection.x > 0);
		}

		public bool isLaserOn()
		{
			return aimingObject is Laser;
		}

		public enum aimingEvents
		{
			plain, bounceTresholdReached, shootingSpotBreached, bulletLanding, bulletMoving, shoot
		}
	}
}
