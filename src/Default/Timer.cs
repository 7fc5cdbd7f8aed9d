/*
 * Countdown timers ticked by GlobalUpdater's end-of-frame Update schedule. Play subscribes
 * TimerAction, which subtracts scaled or unscaled frame time and reports the remaining time every
 * stepSize seconds. Once time has run out it calls the end callback and Stop. Stop unsubscribes
 * the timer and drops it from the static active list used by StopAll.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Default
{
    public class Timer
    {
        public float TimeLeft { get; private set; }

        System.Action _onTimerEnd;
        System.Action<float> _onUpdate;

        public bool isActive { get; private set; }
        bool _unscaledTime;
        float _updateStep;
        float _nextStep;

        /// <summary>
        /// Holds every started timer until it stops. StopAll drains it because each Stop removes
        /// its own entry.
        /// </summary>
        static List<Timer> _activeTimers = new List<Timer>();

        public static Timer StartTimer(float seconds, System.Action onTimerEnd, bool unscaledTime = true,
            System.Action<float> onUpdate = null, float stepSize = 0)
        {
            var newTimer = new Timer();
            _activeTimers.Add(newTimer);
            newTimer.Play(seconds, onTimerEnd, unscaledTime, onUpdate, stepSize);
            return newTimer;
        }

        public static void Stop(Timer timer)
        {
            timer.Stop();
        }

        public static void StopAll()
        {
            while (_activeTimers.Count > 0)
            {
                _activeTimers[0].Stop();
            }
        }

        private Timer()
        {
        }

        public Timer(float seconds, System.Action onTimerEnd, bool unscaledTime = true,
            System.Action<float> onUpdate = null, float stepSize = 0)
        {
            _activeTimers.Add(this);
            Play(seconds, onTimerEnd, unscaledTime, onUpdate, stepSize);
        }

        void Play(float seconds, System.Action onTimerEnd, bool unscaledTime = true, System.Action<float> onUpdate = null, float stepSize = 0)
        {
            _onTimerEnd = onTimerEnd;
            isActive = true;
            _onUpdate = onUpdate;
            TimeLeft = seconds;
            _updateStep = stepSize;
            _unscaledTime = unscaledTime;
            // Zero makes the first tick report immediately, and stepSize 0 reports on every tick.
            _nextStep = 0;
            // If no other Update listener is running, GlobalUpdater invokes TimerAction once
            // during this call, before the constructor or StartTimer returns.
            GlobalUpdater.AddListener(GlobalUpdater.UpdaterType.Update, TimerAction);
        }

        void TimerAction()
        {
            if (TimeLeft > 0)
            {
                float delta = _unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
                TimeLeft -= delta;
                _nextStep -= delta;
                // For example, stepSize 0.5 at 0.02 s per frame reports about every 25 frames. The
                // reported value can be negative on the tick that crosses zero.
                if (_nextStep <= 0)
                {
                    if (_onUpdate != null) _onUpdate(TimeLeft);
                    _nextStep = _updateStep;
                }
            }
            else
            {
                // The end is detected on the tick after the one that took TimeLeft to zero or
                // below, so completion lags by one frame.
                if (_onTimerEnd != null) _onTimerEnd();
                Stop();
            }
        }

        public void Stop()
        {
            GlobalUpdater.RemoveListener(GlobalUpdater.UpdaterType.Update, TimerAction);
            if (_activeTimers.Contains(this))
            {
                _activeTimers.Remove(this);
            }

            isActive = false;
        }
    }
}
