// Stand-in for UnityEngine.EventSystems (Unity UI): UIBehaviour, EventSystem (current = first enabled one, selection,
// the first selected object selected at start) and BaseEventData.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		protected virtual void OnRectTransformDimensionsChange()
		{
		}

		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}

		public bool IsDestroyed()
		{
			return this == null;
		}
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
			currentEventSystem = eventSystem;
		}

		internal EventSystem currentEventSystem { get; }
	}

	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> Enabled = new List<EventSystem>();
		private GameObject _selected;

		public static EventSystem current { get { return Enabled.Count > 0 ? Enabled[0] : null; } }

		public GameObject currentSelectedGameObject { get { return _selected; } }

		// Selected when the event system starts.
		public GameObject firstSelectedGameObject { get; set; }

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, new BaseEventData(this));
		}

		// The old selection's selectables are deselected, the new one's selected.
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (selected == _selected)
				return;
			GameObject old = _selected;
			_selected = selected;
			if (old != null)
			{
				// Only Selectable components are told; Unity sends the deselect and select events
				// to every handler of those events on the objects.
				foreach (Selectable selectable in old.GetComponents<Selectable>())
					selectable.OnDeselect(pointer);
			}
			if (selected != null)
			{
				foreach (Selectable selectable in selected.GetComponents<Selectable>())
					selectable.OnSelect(pointer);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			Enabled.Add(this);
		}

		protected override void Start()
		{
			base.Start();
			if (firstSelectedGameObject != null)
				SetSelectedGameObject(firstSelectedGameObject);
		}

		protected override void OnDisable()
		{
			Enabled.Remove(this);
			base.OnDisable();
		}
	}
}
