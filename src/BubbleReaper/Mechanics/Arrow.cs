using UnityEngine;
using UnityEngine.UI;

namespace BubbleReaper.Mechanics
{
	public class Arrow : MonoBehaviour
    {
		public GameObject arrowBody;
		public GameObject arrowTip;

		public float forwardAddition;
		public LevelEditorSettings levelEditorSettings;

		private Image image;

		public void Awake()
		{
			image = arrowBody.GetComponent<Image>();
		}

		/// <summary>
		/// Streches an arrow from <paramref name="start"/> to <paramref name="tip"/>
		/// </summary>
		public void strechArrow(Vector2 start, Vector2 tip, bool mirrorZ)
		{
			//Set arrow (body) length from start to tip
			Vector2 direction = (tip - start).normalized;
			// forwardAddition extends the ray past the finger, so a nearby border is still found.
			float length = (tip - start).magnitude + forwardAddition;

			// Only the border layer is tested here, so bubbles do not shorten the arrow.
			RaycastHit2D trajectoryBorderHit = Physics2D.Raycast(start, direction, length, 1 << levelEditorSettings.borderCollisionLayerIndex);

			//Ups... this dude's got no friends on his way
			tip = trajectoryBorderHit.transform == null ? tip + (direction * forwardAddition) : trajectoryBorderHit.point;

			this.transform.position = start;
			this.transform.right = direction;

			if (mirrorZ)
			{
				this.transform.right *= -1;
			}

			//Position the arrow's tip accordingly
			arrowTip.transform.position = tip;
			// This is half the tip's width in world units. It is subtracted so the body ends where
			// the tip image starts instead of under it.
			float arrowTipOffset = arrowTip.transform.GetComponent<RectTransform>().rect.width / 2 * transform.lossyScale.x;
			float distance = (start - tip).magnitude;
			float actualDistance = distance - arrowTipOffset;


			// This is the full body width in world units. The ratio gives the fill fraction, e.g.
			// 3 units of distance over a 6-unit body fills 0.5.
			float bodyWidth = arrowBody.transform.GetComponent<RectTransform>().rect.width * transform.lossyScale.x;

			showBodyPartially(actualDistance / bodyWidth);
		}

		public void showBodyPartially(float part)
		{
			float finalPart = Mathf.Clamp01(part); //Prevent arrow body from overextending
			image.fillAmount = finalPart;
		}
	}
}
