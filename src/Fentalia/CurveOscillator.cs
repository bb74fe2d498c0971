/*
 * Samples an AnimationCurve as a repeating signal driven by accumulated time. Start measures one
 * period from the first and last keyframe times, doubles it for ping-pong wrapping and resets the
 * clock. Each Oscillate overload then adds a time step, scales it by Frequency, moves the clock
 * back one period once it is reached, and evaluates the curve at that time plus Phase. Start must
 * be called first, because until then the period is zero and every step counts as a passed period.
 * IsPlaying is only a flag for callers; none of the Oscillate overloads check it.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System;

namespace Fentalia
{
	[Serializable]
	public class CurveOscillator
	{
		public float Frequency = 1f;
		public float Phase;
		[FormerlySerializedAs("_curve")]
		public AnimationCurve Curve;

		[NonSerialized]
		public bool IsPlaying = false;

		private float _curvePeriod;
		private float _clockTime;

		public CurveOscillator(AnimationCurve curve)
		{
			Curve = curve;
		}


		public CurveOscillator(params Keyframe[] keys)
		{
			Curve = new AnimationCurve(keys)
			{
				preWrapMode = WrapMode.Loop,
				postWrapMode = WrapMode.Loop
			};
		}


		/// <summary>
		/// Values are read as time/value pairs, and an odd count drops the last value; for example,
		/// five values give two keyframes.
		/// </summary>
		public CurveOscillator(params float[] timeValuePairs)
		{

			Keyframe[] keys = new Keyframe[timeValuePairs.Length / 2];

			for (int i = 0, j = 0; i < keys.Length; ++i)
				keys[i] = new Keyframe(timeValuePairs[j++], timeValuePairs[j++]);

			Curve = new AnimationCurve(keys)
			{
				preWrapMode = WrapMode.Loop,
				postWrapMode = WrapMode.Loop
			};
		}

		public float Start()
		{
			Keyframe[] keys = Curve.keys;
			// For example, keys at times 0.5 and 2.5 give a period of 2, or 4 when either wrap
			// mode is PingPong.
			_curvePeriod = keys[keys.Length - 1].time - keys[0].time;

			if (Curve.postWrapMode == WrapMode.PingPong || Curve.preWrapMode == WrapMode.PingPong)
				_curvePeriod *= 2.0f;

			_clockTime = 0f;
			
			IsPlaying = true;

			// The starting sample is the curve evaluated at Phase alone.
			return Curve.Evaluate(Phase);
		}


		public void Stop()
		{
			IsPlaying = false;
		}


		public float Oscillate(float dt, out bool isPeriodPassed)
		{
			float t = Frequency * (_clockTime += dt);

			if (t >= _curvePeriod)
			{
				// The clock moves back one period in unscaled time: with Frequency 2 and period 1,
				// a clock of 0.6 gives t = 1.2, and the clock drops to 0.1. The returned sample
				// still uses the unwrapped t.
				_clockTime -= _curvePeriod / Frequency;

				isPeriodPassed = true;
			}
			else
			{
				isPeriodPassed = false;
			}

			return Curve.Evaluate(t + Phase);
		}

		public float Oscillate(float dt, out int periodsPassed)
		{
			float t = Frequency * (_clockTime += dt);

			if (t >= _curvePeriod)
			{
				_clockTime -= _curvePeriod / Frequency;
				// This counts the whole periods in t; for example, t = 2.5 with a period of 1
				// reports 2.
				periodsPassed = (int)(t / _curvePeriod);
			}
			else
			{
				periodsPassed = 0;
			}

			return Curve.Evaluate(t + Phase);
		}


		public float Oscillate(out bool isPeriodPassed)
		{
			float t = Frequency * (_clockTime += Time.deltaTime);

			if (t >= _curvePeriod)
			{
				_clockTime -= _curvePeriod / Frequency;

				isPeriodPassed = true;
			}
			else
			{
				isPeriodPassed = false;
			}

			return Curve.Evaluate(t + Phase);
		}


		public float Oscillate(float dt)
		{
			float t = Frequency * (_clockTime += dt);

			if (t >= _curvePeriod)
			{
				_clockTime -= _curvePeriod / Frequency;
			}

			return Curve.Evaluate(t + Phase);
		}


		public float Oscillate()
		{
			float t = Frequency * (_clockTime += Time.deltaTime);

			if (t >= _curvePeriod)
			{
				_clockTime -= _curvePeriod / Frequency;
			}

			return Curve.Evaluate(t + Phase);
		}
	

        /// <summary>
        /// Advances the clock like Oscillate, but returns the scaled time t without Phase instead
        /// of a curve sample.
        /// </summary>
        public float Tick()
        {
            float t = Frequency * (_clockTime += Time.deltaTime);

            if (t >= _curvePeriod)
            {
                _clockTime -= _curvePeriod / Frequency;
            }

            return t;
        }
    }
}
