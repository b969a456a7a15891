// Stand-in for the Unity engine (UnityEngine.EventSystems), written for this project. Routing lives in Engine.Press/Release.
namespace UnityEngine.EventSystems;

public interface IEventSystemHandler { }
public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
public class BaseEventData { }
public class PointerEventData : BaseEventData { public Vector2 position; }
