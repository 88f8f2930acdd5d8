using System.Collections.Generic;
using UnityEngine;
using BubbleReaper;
using BubbleReaper.BubbleBehaviours;
using System;

namespace BubbleReaper.Mechanics
{
	/// <summary>
	/// This AimingObject draws a laser that bounces off borders until it hits a bubble or reaches
	/// bubbleBounceTreshold segments. Parts and dots are pooled up front.
	/// </summary>
	public class Laser : AimingObject
	{
		private GameObject laserPartPrefab;
		private GameObject laserDotPrefab;
		private GameObject laser;
		private int relevantLayersBitmask;
		private float bubbleColliderRadius;
		private int bubbleBounceTreshold;
		private float canvasScale;
		private float scale;
		private List<GameObject> laserParts = new List<GameObject>();
		private List<GameObject> laserDots = new List<GameObject>();
		private AudioSource aimingAudio;

		public Laser(GameObject laserPartPrefab, GameObject laserDotPrefab, GameObject laserPrefab, GameObject instanceContainer, int relevantLayersBitmask, float bubbleColliderRadius, int bubbleBounceTreshold, float canvasScale, float scale)
		{
			this.laserPartPrefab = laserPartPrefab;
			this.laserDotPrefab = laserDotPrefab;
			this.relevantLayersBitmask = relevantLayersBitmask;
			this.bubbleColliderRadius = bubbleColliderRadius;
			this.bubbleBounceTreshold = bubbleBounceTreshold;
			this.canvasScale = canvasScale;
			this.scale = scale;

			createLaserObject(laserPrefab, instanceContainer);
			prepareLaserPartObjects(bubbleBounceTreshold);
		}

		public void strechArrow(Vector2 start, Vector2 tip)
		{
			// The looping aim sound is restarted whenever it is not playing, so it survives being
			// stopped by deactivate().
			if (aimingAudio == null || !aimingAudio.isPlaying)
			{
				stopAimingAudio();
				startAimingAudio();
			}
			List<Vector3> reflectionPoints = calcReflectionPoints(start, tip);

			// Each drawn segment ends at a point with a dot. The count can never exceed
			// bubbleBounceTreshold, because calcReflectionPoints adds at most that many points
			// after the start.
			int reflectionCount = reflectionPoints.Count - 1; //reflectionpoints also contain initial aiming point, rest are bounces
			for (int i = 0; i < reflectionCount; i++)
			{
				strechLinePart(laserParts[i], reflectionPoints[i], reflectionPoints[i + 1], false);
				laserParts[i].SetActive(true);

				laserDots[i].transform.position = reflectionPoints[i + 1];
				laserDots[i].SetActive(true);
			}

			// Pooled segments beyond the current path are hidden rather than destroyed.
			for (int i = reflectionCount; i < bubbleBounceTreshold; i++)
			{
				laserParts[i].SetActive(false);
				laserDots[i].SetActive(false);
			}
		}

		//Straightens a line (GameObject-Wise) in a two-dimensional x-y space on the z axis from <paramref name="Start"/> to <paramref name="Tip"/> (ignores z value of the vectors)
		public void strechLinePart(GameObject laserPart, Vector2 start, Vector2 tip, bool mirrorZ)
		{
			Vector2 direction = tip - start;

			//Set line origin to starting point
			laserPart.transform.position = start;

			//Turn to fitting angle for tip
			direction.Normalize();
			laserPart.transform.right = direction;

			if (mirrorZ)
			{
				laserPart.transform.right *= -1;
			}

			//Scale the line properly to fit from start to tip
			float distance = (start - tip).magnitude / canvasScale;
			RectTransform rectTransform = (RectTransform)laserPart.transform;
			rectTransform.sizeDelta = new Vector2(distance, rectTransform.sizeDelta.y);
		}

		/// <summary>
		/// Calculate the points at which the laser beam bounces off bubbles
		/// </summary>
		private List<Vector3> calcReflectionPoints(Vector2 start, Vector2 tip)
		{
			List<Vector3> result = new List<Vector3> { cleanLineVector(start) };

			Vector2 aimingStart = start;
			// This is a target point, not a direction. The vector is rebuilt from aimingStart on
			// every pass.
			Vector2 aimingDirection = tip;

			int bounceCounter = 0;

			while (bounceCounter < bubbleBounceTreshold)
			{
				Vector2 aimingVector = aimingDirection - aimingStart;

				//hit detection with borders and bubbles
				RaycastHit2D castHit = Physics2D.CircleCast(aimingStart, bubbleColliderRadius * scale * canvasScale, aimingVector.normalized, Mathf.Infinity, relevantLayersBitmask);

				if (castHit.collider == null) break; //Lost contact ... nothing's hit (Error!)

				// centroid is the circle's centre at contact, not the surface point. The line is
				// therefore drawn to where the bubble would stop.
				Vector2 hitPoint = castHit.centroid;

				if (castHit.collider.gameObject.GetComponent<Bubble>()) //Target has been hit
				{
					result.Add(cleanLineVector(hitPoint)); //Last vector of the line connects to a bubble
					break;
				}

				//Reflect laser path on border hit
				hitPoint = correctHitPoint(hitPoint, aimingVector, castHit.normal, minimumCorrection);
				result.Add(cleanLineVector(hitPoint));

				Vector2 lastVector = hitPoint - aimingStart;

				//Vector Math
				Vector2 reflectionVector = Vector2.Reflect(lastVector, castHit.normal);
				// This turns the reflected vector back into a target point for the next pass.
				aimingDirection = reflectionVector + hitPoint;

				//Next Loop
				aimingStart = hitPoint;
				bounceCounter++;
			}

			return result;
		}

		private Vector3 cleanLineVector(Vector2 point)
		{
			return point;
		}

		private const float minimumCorrection = 0.01f;
		/// <summary>
		/// Prevents the path from crossing the border (or otherwise hit object) after a reflection
		/// </summary>
		private Vector2 correctHitPoint(Vector2 hitPoint, Vector2 incomingDirection, Vector2 normal, float bounceCorrection)
		{
			// The point moves back along the incoming ray so that its perpendicular distance from
			// the surface is about minimumCorrection. The hypotenuse grows as the hit gets more
			// grazing, e.g. at 30° it is 0.01/0.5 = 0.02.
			Vector2 inverseAngles = -incomingDirection.normalized;

			Vector2 surfaceAngles = new Vector2(normal.y, normal.x);

			float correction = bounceCorrection;
			float effectiveDegree = Vector2.Angle(incomingDirection.normalized, surfaceAngles);

			float hypotenuse = correction / (float)Math.Sin(Utilities.degreesToRadians(effectiveDegree));

			Vector2 correctVector = inverseAngles * hypotenuse;
			Vector2 correctPoint = correctVector + hitPoint;
			return correctPoint;
		}

		/// <summary>
		/// Exactly targetCount parts and dots are created. strechArrow indexes both lists up to
		/// bubbleBounceTreshold, so they must stay equal to it.
		/// </summary>
		private void prepareLaserPartObjects(int targetCount)
		{
			//laser parts
			for (int i = 0; i < targetCount; i++)
			{
				var partInstance = GameObject.Instantiate(laserPartPrefab, laser.transform);
				laserParts.Add(partInstance);
			}

			//laser  dots for the bends
			for (int i = 0; i < targetCount; i++)
			{
				var dotInstance = GameObject.Instantiate(laserDotPrefab, laser.transform);
				laserDots.Add(dotInstance);
			}
		}

		public void activate()
		{
			this.laser.SetActive(true);
		}

		public void deactivate()
		{
			this.stopAimingAudio();
			this.laser.SetActive(false);
		}

		public bool isActive()
		{
			return this.laser.activeSelf;
		}

		private void createLaserObject(GameObject laserPrefab, GameObject instanceContainer)
		{
			if(laser != null)
			{
				return;
			}

			laser = GameObject.Instantiate(laserPrefab, instanceContainer.transform);
			// The scale is reset so the laser ignores the container's scale; the part lengths
			// assume a local scale of 1.
			laser.transform.localScale = Vector3.one;
			laser.SetActive(false);
		}

		private void startAimingAudio()
		{
			aimingAudio = AudioWrapper.playBoosterLaserAiming();
			aimingAudio.loop = true;
		}

		private void stopAimingAudio()
		{
			if (aimingAudio != null)
			{
				aimingAudio.Stop();
			}
		}
	}
}
