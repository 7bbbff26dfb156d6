// Stand-in for Unity's UnityEngine.EventSystems: the base of UI components and the drag/pointer callbacks
// (the player program calls them for its swipe and drag commands).
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour { }

	public abstract class AbstractEventData { }

	public class BaseEventData : AbstractEventData { }

	public class PointerEventData : BaseEventData
	{
		public Vector2 position { get; set; }

		public Vector2 delta { get; set; }
	}

	public enum EventTriggerType { PointerExit, BeginDrag, Drag, Drop, EndDrag }

	/// <summary>Calls the entries bound (in the scene) to each pointer or drag event.</summary>
	public class EventTrigger : MonoBehaviour
	{
		public class TriggerEvent : Events.UnityEvent<BaseEventData> { }

		public class Entry
		{
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}

		public System.Collections.Generic.List<Entry> triggers = new System.Collections.Generic.List<Entry>();

		void Execute(EventTriggerType id, BaseEventData eventData)
		{
			foreach (var entry in triggers)
				if (entry.eventID == id)
					entry.callback.Invoke(eventData);
		}

		public virtual void OnBeginDrag(PointerEventData eventData) { Execute(EventTriggerType.BeginDrag, eventData); }

		public virtual void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }

		public virtual void OnDrop(PointerEventData eventData) { Execute(EventTriggerType.Drop, eventData); }

		public virtual void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }

		public virtual void OnPointerExit(PointerEventData eventData) { Execute(EventTriggerType.PointerExit, eventData); }
	}
}
