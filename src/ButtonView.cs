/*
 * Turns pointer presses on an object into down, hold, up and click events, and animates its scale
 * while it is pressed. The pointer handlers call Down and Up, which set isDown and restart a scale
 * transition. Update then raises Hold on every frame while isDown is set, and moves the transition
 * forward by frame time until it ends.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ButtonView : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Set by Down, and cleared by Up or by a release while the button is not interactable; Update
    /// reads it on every frame.
    /// </summary>
    private bool isDown = false;
    private float _time;

    [SerializeField]
    private bool _interactable = true;
    [SerializeField]
    private float zoomScale = 1f;
    [SerializeField]
    private float duration = 0.1f;

    private float _fromScale = 1f;
    private float _toScale = 1f;
    private float _originalScale = 1f;
    private bool _transitionFinished = true;
    public bool Interactable
    {
        get { return _interactable; }
        set { _interactable = value; }
    }

    public UnityEvent onClick;
    public UnityEvent onHold;
    public UnityEvent onUp;
    public UnityEvent onDown;

    #region Pointer Handler

    public void OnPointerDown(PointerEventData eventData)
    {
        if(_interactable)
        {  
            Down();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if(_interactable)
        {
            Up();
        }
        else if(isDown)
        {
            // Made non-interactable while held: end the press, with no click.
            isDown = false;
            _updateScaleTransition();
        }
    }

    public void Down()
    {
        isDown = true;

        _updateScaleTransition();
        if(onDown != null) onDown?.Invoke();
    }

    /// <summary>
    /// onClick is raised on every call, whether or not Down came first.
    /// </summary>
    public void Up()
    {
        isDown = false;
        _updateScaleTransition();
        if(onUp != null) onUp?.Invoke();
        if(onClick != null) onClick?.Invoke();
    }

    public void Hold()
    {
        if(onHold != null) onHold?.Invoke();
    }
    #endregion

    private void Update()
    {
        if(isDown)
        {
            Hold();
        }

        if(_transitionFinished)
        {
            return;
        }

        // With a duration of 0.1 and frames of 0.02 seconds, value reaches 1 after five frames. A
        // duration of zero or less skips the division and snaps straight to the target.
        _time += Time.deltaTime;
        float value = 1f;

        if(duration > 0f)
        {
            value = _time / duration;
        }

        if(value >= 1f)
        {
            value = 1f;
            _transitionFinished = true;
        }
        float scale = Mathf.Lerp(_fromScale, _toScale, value);
        // Only x and y are scaled; z is held at 1.
        transform.localScale = new Vector3(scale, scale, 1f);
    }

    #region Zoom Scale

    private void _updateScaleTransition()
    {
        if(isDown)
        {
            _zoomUp();
        } else
        {
            _zoomBack();
        }
    }

    private void _zoomUp()
    {
        _fromScale = _originalScale;
        _toScale = _originalScale * zoomScale;
        _time = 0f;
        _transitionFinished = false;
    }

    private void _zoomBack()
    {
        // Starting from the current x scale lets a release in mid-zoom shrink back from wherever
        // the zoom had reached, instead of jumping.
        _fromScale = transform.localScale.x;
        _toScale = _originalScale;
        _time = 0f;
        _transitionFinished = false;
    }

    #endregion
}
