// Stand-in for the Unity engine (UnityEngine.UI), written for this project.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

public class Graphic : Behaviour
{
    public bool raycastTarget = true;
    public RectTransform rectTransform => transform as RectTransform;
}

public class Image : Graphic
{
    public Sprite sprite;
    public void SetNativeSize()
    {
        var r = rectTransform;
        if (sprite != null && r is not null) r.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
    }
}

public class Button : Behaviour, IPointerClickHandler
{
    public class ButtonClickedEvent : UnityEvent { }
    public bool interactable = true;
    public ButtonClickedEvent onClick = new ButtonClickedEvent();
    [SerializeField] Graphic _targetGraphic;
    public Graphic targetGraphic { get => _targetGraphic != null ? _targetGraphic : GetComponent<Graphic>(); set => _targetGraphic = value; }
    public void OnPointerClick(PointerEventData eventData) { if (interactable && isActiveAndEnabled) onClick.Invoke(); }
}

public class Slider : Behaviour, IPointerDownHandler
{
    public class SliderEvent : UnityEvent<float> { }
    public float minValue = 0f, maxValue = 1f;
    [SerializeField] float _value;
    public SliderEvent onValueChanged = new SliderEvent();
    public float value
    {
        get => _value;
        set { var v = Mathf.Clamp(value, minValue, maxValue); if (v == _value) return; _value = v; onValueChanged.Invoke(v); }
    }
    /// <summary>
    /// Only a press sets the value, mapped across the width centred on the transform's x. Unity's
    /// Slider also follows drags.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (!isActiveAndEnabled) return;
        float w = transform is RectTransform r ? r.sizeDelta.x : 0f;
        float t = w > 0 ? (eventData.position.x - (transform.position.x - w / 2)) / w : 0f;
        value = Mathf.Lerp(minValue, maxValue, t);
    }
}
