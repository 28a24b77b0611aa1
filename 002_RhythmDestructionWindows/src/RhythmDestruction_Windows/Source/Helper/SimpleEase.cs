/*
 * Animates a float from a start value to a target over a duration, using one of four curves. Start
 * records the start value, the change and a start time; each Update call then measures elapsed
 * time, evaluates the selected curve and, once the end is reached, snaps to the target and clears
 * IsRunning. Time comes from the rhythm engine's clock, with Environment.TickCount used whenever
 * that clock reports -1.
 */
using System;
using RhythmDestruction_Windows.Source.Rhythm;

namespace RhythmDestruction_Windows.Source.Helper
{
    public class SimpleEase
    {
        float startTime;
        float currentTime;
        float currentValue;
        float startingValue;
        float changeInValue;
        float duration;
        bool isRunning = false;

        public enum EASE_TYPE
        {
            LINEAR,
            SINE,
            QUADRIC_OUT,
            QUADRIC_IN
        }
        /// <summary>
        /// The curve is read on every Update call, so changing it mid-run switches curves from the
        /// next frame.
        /// </summary>
        public EASE_TYPE easeType = EASE_TYPE.SINE;

        public float CurrentValue { get { return currentValue; } }
        public bool IsRunning { get { return isRunning; } }


        public void Start(float curVal, float targetVal, float durationVal)
        {
            startingValue = curVal;
            changeInValue = targetVal - startingValue;
            // A zero duration becomes 0.1 so the curve formulas never divide by zero.
            duration = durationVal == 0 ? 0.1f : durationVal;
            isRunning = true;
            float currentTick = (float)RhythmEngine.Instance.getMSecIn();
            startTime = currentTick == -1 ? Environment.TickCount : currentTick;
        }
        public void Update()
        {

            if (isRunning)
            {
                float currentTick = (float)RhythmEngine.Instance.getMSecIn();
                currentTime = (currentTick == -1 ? Environment.TickCount : currentTick) - startTime;
                switch (easeType)
                {
                    case EASE_TYPE.QUADRIC_OUT: currentValue = EaseOutQuad(currentTime, startingValue, changeInValue, duration); break;
                    case EASE_TYPE.SINE: currentValue = EaseInOutSine(currentTime, startingValue, changeInValue, duration); break;
                    case EASE_TYPE.LINEAR: currentValue = EaseLinear(currentTime, startingValue, changeInValue, duration); break;
                    case EASE_TYPE.QUADRIC_IN: currentValue = EaseInQuad(currentTime, startingValue, changeInValue, duration); break;
                }
                // Either the curve landed exactly on the target or elapsed time passed the
                // duration; e.g. with duration 500 and 510 elapsed, the value is forced to the
                // target and the ease stops.
                if (currentValue == changeInValue + startingValue || currentTime > duration)
                {
                    currentValue = changeInValue + startingValue;
                    isRunning = false;
                }
            }
        }


        private float EaseInQuad(float t, float b, float c, float d)
        {
            //t, b, c, d are time,start,change,duration
            t /= d;
            return c * t * t + b;
        }

        private float EaseOutQuad(float t, float b, float c, float d)
        {
            t /= d;
            // Normalised t runs 0 to 1: t 0.5 gives b plus 0.75c and t 1 gives exactly b plus c,
            // so motion slows toward the end.
            return -c * t * (t - 2) + b;
        }

        private float EaseInOutSine(float t, float b, float c, float d)
        {
            // Time is scaled to half-durations: the first half rises quadratically to b plus c/2
            // and the second mirrors it; e.g. t equal to d/4 gives b plus c/8.
            if ((t /= d / 2) < 1) return c / 2 * t * t + b;
            return -c / 2 * ((--t) * (t - 2) - 1) + b;
        }

        private float EaseLinear(float t, float b, float c, float d)
        {
            return c * t / d + b;
        }

    }
}
