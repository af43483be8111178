// Stand-in for Unity's UnityEngine.EventSystems pointer events (engine not available here): the player calls these handlers itself.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        /// <summary>Pointer movement since the last event, set by the player for a drag.</summary>
        public Vector2 delta { get; set; }
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
