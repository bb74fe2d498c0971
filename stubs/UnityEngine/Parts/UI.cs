// Stand-in for UnityEngine.UI (Unity UI): graphics keep colour, text, sprite, fill and raycast target; Button and Toggle fire their
// events (also when the host clicks them); InputField keeps text and focus (a click focuses it, Enter ends the edit);
// layout components keep their settings.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] private Color _color = Color.white;
		[SerializeField] private bool _raycastTarget = true;

		public virtual Color color { get { return _color; } set { _color = value; } }

		// A target that covers: see Host.Click.
		public bool raycastTarget { get { return _raycastTarget; } set { _raycastTarget = value; } }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] private string _text = string.Empty;

		public virtual string text { get { return _text; } set { _text = value ?? string.Empty; } }
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] private float _fillAmount = 1f;

		[field: SerializeField] public Sprite sprite { get; set; }

		public float fillAmount { get { return _fillAmount; } set { _fillAmount = Math.Clamp(value, 0f, 1f); } }
	}

	[Serializable]
	public struct ColorBlock
	{
		/// <summary>
		/// Unity's ColorBlock also has highlighted, selected and disabled colours, a colour
		/// multiplier and a fade duration; this stub keeps only the normal and pressed colours.
		/// </summary>
		[field: SerializeField] public Color normalColor { get; set; }
		[field: SerializeField] public Color pressedColor { get; set; }

		public static ColorBlock defaultColorBlock
		{
			get { return new ColorBlock { normalColor = Color.white, pressedColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 1f) }; }
		}
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField] private bool _interactable = true;
		[SerializeField] private ColorBlock _colors = ColorBlock.defaultColorBlock;
		private bool hasSelection { get; set; }

		public bool interactable { get { return _interactable; } set { _interactable = value; } }
		public ColorBlock colors { get { return _colors; } set { _colors = value; } }

		/// <summary>
		/// Unity also returns false when an enclosing CanvasGroup disallows interaction; this stub
		/// checks only the selectable's own interactable flag.
		/// </summary>
		public virtual bool IsInteractable()
		{
			return _interactable;
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
			hasSelection = true;
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
			hasSelection = false;
		}
	}

	public class Button : Selectable, IHostClickable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField] private ButtonClickedEvent _onClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return _onClick; } set { _onClick = value; } }

		void IHostClickable.HostClick()
		{
			if (IsActive() && IsInteractable())
				_onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IHostClickable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		[SerializeField] private bool _isOn;

		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn
		{
			get { return _isOn; }
			set
			{
				if (_isOn == value)
					return;
				_isOn = value;
				onValueChanged.Invoke(value);
			}
		}

		void IHostClickable.HostClick()
		{
			if (IsActive() && IsInteractable())
				isOn = !isOn;
		}
	}

	public class InputField : Selectable, IHostClickable
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[SerializeField] private string _text = string.Empty;
		[SerializeField] private SubmitEvent _onEndEdit = new SubmitEvent();
		private bool _focused;

		public string text { get { return _text; } set { _text = value ?? string.Empty; } }
		public bool isFocused { get { return _focused; } }
		public SubmitEvent onEndEdit { get { return _onEndEdit; } set { _onEndEdit = value; } }

		public void ActivateInputField()
		{
			if (IsActive() && IsInteractable())
				_focused = true;
		}

		public void DeactivateInputField()
		{
			if (!_focused)
				return;
			_focused = false;
			_onEndEdit.Invoke(_text);
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}

		// A single-line field ends its edit with Enter, once the key is released.
		private void Update()
		{
			if (_focused && (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter)))
				DeactivateInputField();
		}

		// A click selects the field and focuses it.
		void IHostClickable.HostClick()
		{
			if (EventSystem.current != null)
				EventSystem.current.SetSelectedGameObject(gameObject);
			ActivateInputField();
		}
	}

	public abstract class LayoutGroup : UIBehaviour
	{
	}

	public class GridLayoutGroup : LayoutGroup
	{
	}

	public class AspectRatioFitter : UIBehaviour
	{
		[field: SerializeField] public float aspectRatio { get; set; } = 1f;
	}
}
