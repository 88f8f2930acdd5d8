/*
 * Prize wheel that spins to a random segment and reports it. Spin picks an index, works out the
 * total angle and duration, and runs a DOTween sequence; when it finishes, the spinning flag is
 * cleared and the index is sent on _SIGNAL_COMPLETED. While a spin runs, further Spin calls are
 * ignored.
 */
using DG.Tweening;
using strange.extensions.signal.impl;
using System;
using UnityEngine;

namespace BubbleReaper.WheelEngine
{
	public class Wheel : MonoBehaviour
	{
		public GameObject BodyWheel;

		private bool _isSpinning;

		public Signal<int> _SIGNAL_COMPLETED = new Signal<int>();

		public int optionsCount;
		private int m_SelectedIdByIndex;
		public float rotationTimeCoeficient = 0.0025f;

		public int m_timesRotation = 6;

		protected int m_AngleOfPart = 30;

		protected virtual void Awake()
		{
			// Integer division: with optionsCount 12 each part is 30 degrees, with 7 it is 51.
			// optionsCount must not be zero.
			m_AngleOfPart = 360 / optionsCount;

			_isSpinning = false;
		}

		public void setOptionsCount(int newCount) {
			optionsCount = newCount;
			m_AngleOfPart = 360 / newCount;
		}

		public virtual void Spin()
		{
			if (_isSpinning)
			{
				return;
			}

			_isSpinning = true;

			m_SelectedIdByIndex = GetRandomId();

			// For example, index 2 with 30-degree parts and 6 turns gives 60 + 2160 + 15 = 2235
			// degrees, and 2235 × 0.0025 = 5.5875 seconds.
			float randomAngle = m_SelectedIdByIndex * m_AngleOfPart + 360 * m_timesRotation + m_AngleOfPart * 0.5f;
			float timeOfRotation = randomAngle * rotationTimeCoeficient;

			Sequence mySequence = DOTween.Sequence();
			// First a short 0.7 second nudge of half a part, then the long eased spin to the
			// target angle.
			mySequence.Append(BodyWheel.transform.DORotate(new Vector3(0, 0, BodyWheel.transform.rotation.z + m_AngleOfPart * 0.5f), 0.7f, RotateMode.LocalAxisAdd));
			mySequence.Append(BodyWheel.transform.DORotate(new Vector3(0, 0, -randomAngle),
				timeOfRotation, RotateMode.FastBeyond360).SetEase(Ease.OutCubic));
			mySequence.OnComplete(new TweenCallback(SpinCompleted));
		}

		protected virtual int GetRandomId()
		{
			return UnityEngine.Random.Range(0, optionsCount);
		}

		protected virtual void SpinCompleted()
		{
			// The flag is cleared before dispatch, so a listener may start a new spin at once.
			_isSpinning = false;
			_SIGNAL_COMPLETED.Dispatch(m_SelectedIdByIndex);
		}
	}
}
