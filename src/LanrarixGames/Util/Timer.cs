/*
 * Runs countdowns on game time. Register creates a timer and appends it to the list of a single
 * TimerManager component, which is made on a new GameObject when none exists. Every frame the
 * manager ticks each listed timer by Time.deltaTime, then drops the finished or cancelled ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanrarixGames.Util
{
    // Counts game time through a hidden behaviour of the scene, so its timers die with the scene.
    public class Timer
    {
        private static TimerManager _manager;

        private readonly float _duration;
        private readonly Action _onComplete;
        private readonly Action<float> _onUpdate;
        private float _elapsed;
        private bool _isPaused;
        private bool _isDone;

        private Timer(float duration, Action onComplete, Action<float> onUpdate)
        {
            _duration = duration;
            _onComplete = onComplete;
            _onUpdate = onUpdate;
        }

        // onUpdate gets the elapsed time every frame, then onComplete runs once.
        public static Timer Register(float duration, Action onComplete, Action<float> onUpdate = null)
        {
            // Unity's == null turns true once the manager is destroyed, so the next Register
            // builds a new one.
            if (_manager == null)
                _manager = new GameObject("TimerManager").AddComponent<TimerManager>();
            var timer = new Timer(duration, onComplete, onUpdate);
            _manager.Timers.Add(timer);
            return timer;
        }

        public void Pause() => _isPaused = true;
        public void Resume() => _isPaused = false;
        public void Cancel() => _isDone = true;
        public float GetTimeRemaining() => _duration - _elapsed;

        private void Tick(float deltaTime)
        {
            if (_isDone || _isPaused)
                return;

            // Clamped so the last update reports exactly the duration. With 1 s and frames of 0.4
            // s, onUpdate gets 0.4, 0.8 and then 1.0.
            _elapsed = Mathf.Min(_elapsed + deltaTime, _duration);
            _onUpdate?.Invoke(_elapsed);
            // The update may have cancelled it.
            if (_elapsed >= _duration && !_isDone)
            {
                _isDone = true;
                _onComplete?.Invoke();
            }
        }

        private class TimerManager : MonoBehaviour
        {
            public readonly List<Timer> Timers = new List<Timer>();

            private void Update()
            {
                // Ticks a copy, so a callback that registers a timer does not break the loop.
                // Timers added during the loop first tick next frame.
                foreach (var timer in Timers.ToArray())
                    timer.Tick(Time.deltaTime);
                Timers.RemoveAll(t => t._isDone);
            }
        }
    }
}
