// Stands in for the interactive controls of UnityEngine.UI (Selectable, Button, Toggle, Slider, ScrollRect, InputField).
// They hold their state; their events call the listeners the code adds (Button.onClick.Invoke runs them, setting a
// Toggle, Slider or InputField value raises onValueChanged as the engine does). No pointer or keyboard reaches them.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }

		public Transition transition = Transition.ColorTint;
		public Graphic targetGraphic;
		public bool interactable = true;

		public virtual bool IsInteractable() { return interactable && isActiveAndEnabled; }
		public virtual void Select()
		{
			if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		private ButtonClickedEvent _onClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return _onClick; } set { _onClick = value; } }
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();
		private bool _isOn;
		public bool isOn
		{
			get { return _isOn; }
			set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); }
		}
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue;
		public float maxValue = 1f;
		public bool wholeNumbers;
		private float _value;
		public virtual float value
		{
			get { return _value; }
			set
			{
				float v = Mathf.Clamp(value, Mathf.Min(minValue, maxValue), Mathf.Max(minValue, maxValue));
				if (wholeNumbers) v = Mathf.Round(v);
				if (_value == v) return;
				_value = v;
				onValueChanged.Invoke(v);
			}
		}
		public float normalizedValue
		{
			get { return Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value); }
			set { this.value = Mathf.Lerp(minValue, maxValue, value); }
		}
	}

	public class ScrollRect : UIBehaviour
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true;
		public bool vertical = true;
		public bool inertia = true;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		// Starts at the top left, as the engine shows a freshly laid out list.
		private Vector2 _normalizedPosition = new Vector2(0f, 1f);

		public Vector2 velocity { get; set; }
		public Vector2 normalizedPosition
		{
			get { return _normalizedPosition; }
			// Stores the value and raises onValueChanged at once, whereas Unity's ScrollRect moves
			// the content and raises the event in its next LateUpdate.
			set { if (_normalizedPosition == value) return; _normalizedPosition = value; onValueChanged.Invoke(value); }
		}
		public float horizontalNormalizedPosition
		{
			get { return _normalizedPosition.x; }
			set { normalizedPosition = new Vector2(value, _normalizedPosition.y); }
		}
		public float verticalNormalizedPosition
		{
			get { return _normalizedPosition.y; }
			set { normalizedPosition = new Vector2(_normalizedPosition.x, value); }
		}
		public void StopMovement() { velocity = Vector2.zero; }
	}

	public class InputField : Selectable
	{
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }

		public OnValidateInput onValidateInput;
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();
		public Text textComponent;
		private int _characterLimit;
		private string _text = "";

		public int characterLimit
		{
			get { return _characterLimit; }
			set { _characterLimit = Math.Max(0, value); text = _text; }
		}
		public string text
		{
			get { return _text; }
			set
			{
				// onValidateInput is never called here, whereas Unity's InputField passes each
				// character of a newly set text through it when it is assigned.
				string v = value ?? "";
				if (_characterLimit > 0 && v.Length > _characterLimit) v = v.Substring(0, _characterLimit);
				if (v == _text) return;
				_text = v;
				if (textComponent != null) textComponent.text = v;
				onValueChanged.Invoke(v);
			}
		}
		// No keyboard opens here, so the field never gains focus.
		public bool isFocused { get { return false; } }
	}
}
