// Stands in for UnityEngine.EventSystems: the UI base behaviour, the pointer event data and handler interfaces, and
// the EventSystem. No touch or mouse input arrives here, so no pointer is ever over the UI; the selected object is
// only what the code sets.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { currentInputModule = null; this.eventSystem = eventSystem; }
		public readonly EventSystem eventSystem;
		public object currentInputModule;
		public bool used { get; private set; }
		public void Use() { used = true; }
		public GameObject selectedObject
		{
			get { return eventSystem != null ? eventSystem.currentSelectedGameObject : null; }
			set { if (eventSystem != null) eventSystem.SetSelectedGameObject(value); }
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public int pointerId;
		public Vector2 position;
		public Vector2 delta;
		public Vector2 pressPosition;
		public int clickCount;
		public float clickTime;
		public InputButton button;
		public bool dragging;
		public bool eligibleForClick;
		public GameObject pointerEnter;
		public GameObject pointerPress;
		public GameObject pointerDrag;
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		private GameObject selected;

		public GameObject currentSelectedGameObject { get { return selected; } }
		public bool alreadySelecting { get; private set; }
		/// <summary>
		/// Only stores the object, so alreadySelecting stays false here. Unity's EventSystem also
		/// sends a deselect event to the old selection and a select event to the new one, and
		/// refuses a nested call while alreadySelecting is true.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected) { this.selected = selected; }
		// No pointer is on the screen here.
		public bool IsPointerOverGameObject() { return false; }
		public bool IsPointerOverGameObject(int pointerId) { return false; }

		private void OnEnable() { if (current == null) current = this; }
		private void OnDisable() { if (current == this) current = null; }
	}
}
