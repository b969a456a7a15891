using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Framework.Util
{
    // A short press clicks; holding for _holdTime long-clicks instead.
    public class LongClickButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private float _holdTime = 1f;

        public UnityEvent onClick = new UnityEvent();
        public UnityEvent onLongClick = new UnityEvent();
        // Hold progress 0..1 every frame while pressed, and 0 on release.
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        private bool _isPressed;
        private bool _isLongClicked;
        private float _pressTime;

        public void OnPointerDown(PointerEventData eventData)
        {
            _isPressed = true;
            _isLongClicked = false;
            _pressTime = Time.time;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!_isPressed)
                return;

            _isPressed = false;
            onValueChanged.Invoke(0f);
            if (!_isLongClicked)
                onClick.Invoke();
        }

        private void OnDisable()
        {
            _isPressed = false;
        }

        private void Update()
        {
            if (!_isPressed)
                return;

            float progress = Mathf.Clamp01((Time.time - _pressTime) / _holdTime);
            onValueChanged.Invoke(progress);
            if (progress >= 1f && !_isLongClicked)
            {
                _isLongClicked = true;
                onLongClick.Invoke();
            }
        }
    }
}
