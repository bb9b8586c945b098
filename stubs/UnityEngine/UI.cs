// Stand-in for UnityEngine.UI (uGUI): Graphic/Image/RawImage keep colour, raycast target, sprite
// and texture; Button with a working onClick; CanvasScaler's reference resolution; ScrollRect's
// normalized position and onValueChanged; GridLayoutGroup's cell layout. Nothing is drawn here
// (screen rects are in EventSystems.cs).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        Color m_Color = Color.white;
        bool m_RaycastTarget = true;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>Whether the graphic catches pointer hits (IsPointerOverGameObject); true by default, as in Unity.</summary>
        public bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }
    }

    public class Image : Graphic
    {
        Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture { internal get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        Image m_Image;
        bool m_Interactable = true;

        /// <summary>The target Image: the one set, else the Image on this object (looked up when first asked).</summary>
        public Image image
        {
            get
            {
                if (m_Image == null)
                {
                    m_Image = gameObject.GetComponent<Image>();
                }
                return m_Image;
            }
            internal set { m_Image = value; }
        }

        internal bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // Runtime listeners only: a clone gets a fresh, empty event.
        [NonSerialized]
        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
        }

        /// <summary>Fires onClick as a click through the EventSystem does: only when active, enabled and interactable.</summary>
        internal bool Press()
        {
            if (!isActiveAndEnabled || !interactable)
            {
                return false;
            }
            m_OnClick.Invoke();
            return true;
        }
    }

    public class CanvasScaler : MonoBehaviour
    {
        Vector2 m_ReferenceResolution = new Vector2(800, 600);

        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            internal set { m_ReferenceResolution = value; }
        }

        /// <summary>Scale With Screen Size, matching width: screen pixels per canvas unit.</summary>
        internal float scaleFactor
        {
            get
            {
                if (!enabled || m_ReferenceResolution.x <= 0)
                {
                    return 1f;
                }
                return Screen.width / m_ReferenceResolution.x;
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [NonSerialized]
        ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        float m_HorizontalNormalizedPosition = 0f;
        float m_VerticalNormalizedPosition = 1f;

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        /// <summary>0 is the bottom, 1 the top (the start value). A change invokes onValueChanged with (horizontal, vertical).</summary>
        public float verticalNormalizedPosition
        {
            get { return m_VerticalNormalizedPosition; }
            set
            {
                if (m_VerticalNormalizedPosition == value)
                {
                    return;
                }
                m_VerticalNormalizedPosition = value;
                m_OnValueChanged.Invoke(new Vector2(m_HorizontalNormalizedPosition, value));
            }
        }
    }

    /// <summary>
    /// Lays its active children out as uGUI's default grid does (as many columns as fit the width,
    /// rows from the upper left): each child gets cellSize and its cell's place, once a frame.
    /// </summary>
    public class GridLayoutGroup : MonoBehaviour
    {
        internal Vector2 cellSize = new Vector2(100, 100);
        internal Vector2 spacing;

        void LateUpdate()
        {
            var rt = (RectTransform)transform;
            int columns = Math.Max(1, (int)((rt.rect.width + spacing.x) / (cellSize.x + spacing.x)));
            int i = 0;
            foreach (var t in rt.children)
            {
                if (t is RectTransform child && child.gameObject.activeSelf)
                {
                    child.anchorMin = child.anchorMax = new Vector2(0f, 1f);
                    child.sizeDelta = cellSize;
                    child.anchoredPosition = new Vector2((i % columns) * (cellSize.x + spacing.x) + cellSize.x * child.pivot.x,
                        -(i / columns) * (cellSize.y + spacing.y) - cellSize.y * (1f - child.pivot.y));
                    i++;
                }
            }
        }
    }
}
