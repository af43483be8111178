using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Lets the player drag this object (the Tài Xỉu bowl in NAN mode) while dragAllow is set.
/// </summary>
public class DragController : MonoBehaviour, IDragHandler
{
    public bool dragAllow;

    public void OnDrag(PointerEventData eventData)
    {
        if (!dragAllow) return;
        transform.position += (Vector3)eventData.delta;
    }
}
