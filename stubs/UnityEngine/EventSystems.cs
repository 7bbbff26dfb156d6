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

	public class EventTrigger : MonoBehaviour
	{
		public virtual void OnBeginDrag(PointerEventData eventData) { }

		public virtual void OnDrag(PointerEventData eventData) { }

		public virtual void OnEndDrag(PointerEventData eventData) { }

		public virtual void OnPointerExit(PointerEventData eventData) { }
	}
}
