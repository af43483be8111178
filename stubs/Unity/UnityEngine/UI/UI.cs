// Stand-in for Unity's UnityEngine.UI (engine not available here): the UI components keep their state; nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public float fillAmount { get; set; } = 1;
    }

    [Serializable]
    public struct SpriteState
    {
        public Sprite pressedSprite;
    }

    public class Button : MonoBehaviour
    {
        [SerializeField] Image m_TargetGraphic;

        /// <summary>The target graphic; when none is set, the Image on this object (as the editor assigns it).</summary>
        public Image image { get => m_TargetGraphic != null ? m_TargetGraphic : GetComponent<Image>(); set => m_TargetGraphic = value; }
        [field: SerializeField] public UnityEvent onClick { get; set; } = new UnityEvent();
        [field: SerializeField] public bool interactable { get; set; } = true;
        [field: SerializeField] public SpriteState spriteState { get; set; }

        /// <summary>A click: onClick runs only if the button is active, enabled and interactable; an exception is logged, as the event system does.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!isActiveAndEnabled || !interactable)
                return;
            try
            {
                onClick.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    /// <summary>value is kept as set (no min/max clamping).</summary>
    public class Slider : MonoBehaviour
    {
        [field: SerializeField] public float value { get; set; }
    }

    public class ScrollRect : MonoBehaviour
    {
        [field: SerializeField] public float verticalNormalizedPosition { get; set; }
    }
}
