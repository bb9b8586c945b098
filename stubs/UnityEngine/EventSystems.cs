// Stand-in for UnityEngine.EventSystems (EventSystem, PointerEventData, drag handler interfaces),
// UnityEngine.RectTransformUtility and the screen-space layout of RectTransforms under a Canvas;
// plus the host API that taps buttons and sends drags as the EventSystem would.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        internal PointerEventData()
        {
        }

        /// <summary>Screen position of the pointer, in pixels.</summary>
        public Vector2 position { get; internal set; }

        /// <summary>Pointer movement since the last event, in pixels.</summary>
        public Vector2 delta { get; internal set; }
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public class EventSystem : MonoBehaviour
    {
        // Enabled event systems, the most recently enabled last; current is the last one.
        static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        public static EventSystem current
        {
            get { return enabledSystems.Count > 0 ? enabledSystems[enabledSystems.Count - 1] : null; }
        }

        void OnEnable()
        {
            enabledSystems.Remove(this);
            enabledSystems.Add(this);
        }

        void OnDisable()
        {
            enabledSystems.Remove(this);
        }

        internal static void ResetAll()
        {
            enabledSystems.Clear();
        }

        /// <summary>
        /// Whether the pointer (-1, -2, -3: the mouse; otherwise a touch's fingerId) is over an
        /// active, enabled raycast-target Graphic under an enabled Canvas.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            Vector2 pos;
            if (pointerId < 0)
            {
                pos = Input.mousePosition;
            }
            else
            {
                bool found = false;
                pos = default(Vector2);
                for (int i = 0; i < Input.touchCount; i++)
                {
                    var touch = Input.GetTouch(i);
                    if (touch.fingerId == pointerId)
                    {
                        pos = touch.position;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    return false;
                }
            }
            return GraphicAt(pos) != null;
        }

        /// <summary>
        /// The topmost active, enabled raycast-target Graphic whose screen rect holds the point, or null.
        /// Canvases with a camera are drawn first, overlay canvases over them; inside a canvas a later
        /// sibling is drawn over an earlier one and a child over its parent.
        /// </summary>
        internal static Graphic GraphicAt(Vector2 screenPos)
        {
            Graphic top = null;
            foreach (bool overlay in new[] { false, true })
            {
                foreach (var canvas in Object.FindObjectsOfType<Canvas>())
                {
                    var t = canvas.transform;
                    if ((canvas.worldCamera == null) == overlay && (t.parent == null || t.parent.GetComponentInParent<Canvas>() == null))
                    {
                        top = TopmostIn(t, screenPos) ?? top;
                    }
                }
            }
            return top;
        }

        static Graphic TopmostIn(Transform t, Vector2 screenPos)
        {
            var canvas = t.GetComponent<Canvas>();
            if (!t.gameObject.activeInHierarchy || canvas != null && !canvas.enabled)
            {
                return null;
            }
            Graphic top = null;
            foreach (var c in t.gameObject.components)
            {
                if (c is Graphic g && !g.destroyed && g.enabled && g.raycastTarget && t is RectTransform rt
                    && rt.ScreenRect().Contains(screenPos))
                {
                    top = g;
                }
            }
            foreach (var child in t.children)
            {
                top = TopmostIn(child, screenPos) ?? top;
            }
            return top;
        }
    }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>
        /// The screen point in the rect's local space (canvas units, origin at its pivot), from its
        /// screen rect and the canvas scale factor; the camera is not needed for that.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            if (rect == null)
            {
                localPoint = default(Vector2);
                return false;
            }
            float scale = rect.CanvasScaleFactor();
            var pivot = rect.PivotInCanvas();
            localPoint = new Vector2(screenPoint.x / scale - pivot.x, screenPoint.y / scale - pivot.y);
            return true;
        }
    }

    public sealed partial class RectTransform
    {
        /// <summary>The topmost Canvas object's RectTransform above (or at) this one, or null.</summary>
        internal RectTransform RootCanvas()
        {
            RectTransform found = null;
            for (Transform t = this; t != null; t = t.parent)
            {
                if (t is RectTransform rt && t.gameObject.GetComponent<Canvas>() != null)
                {
                    found = rt;
                }
            }
            return found;
        }

        /// <summary>Screen pixels per canvas unit: Screen.width / referenceResolution.x with a CanvasScaler on the root canvas, else 1.</summary>
        internal float CanvasScaleFactor()
        {
            var root = RootCanvas();
            if (root == null)
            {
                return 1f;
            }
            var scaler = root.gameObject.GetComponent<CanvasScaler>();
            return scaler == null ? 1f : scaler.scaleFactor;
        }

        /// <summary>For the root canvas: its size in canvas units, which covers the screen.</summary>
        internal bool CanvasRootSize(out Vector2 size)
        {
            if (gameObject != null && ReferenceEquals(RootCanvas(), this))
            {
                float scale = CanvasScaleFactor();
                size = new Vector2(Screen.width / scale, Screen.height / scale);
                return true;
            }
            size = default(Vector2);
            return false;
        }

        /// <summary>Where this rect's pivot lies, in canvas units from the screen's bottom-left corner.</summary>
        internal Vector2 PivotInCanvas()
        {
            if (CanvasRootSize(out var size))
            {
                return new Vector2(pivot.x * size.x, pivot.y * size.y);
            }
            // Local positions from the nearest RectTransform above, plain Transforms in between adding theirs.
            Vector2 p = localPosition;
            for (var t = parent; t != null; t = t.parent)
            {
                if (t is RectTransform outer)
                {
                    var op = outer.PivotInCanvas();
                    return new Vector2(op.x + p.x, op.y + p.y);
                }
                var lp = t.localPosition;
                p = new Vector2(p.x + lp.x, p.y + lp.y);
            }
            return p;
        }

        /// <summary>This rect on the screen, in pixels (rotation and scale of UI elements ignored).</summary>
        internal Rect ScreenRect()
        {
            float scale = CanvasScaleFactor();
            var r = rect;
            var p = PivotInCanvas();
            return new Rect((p.x + r.x) * scale, (p.y + r.y) * scale, r.width * scale, r.height * scale);
        }
    }
}

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        /// <summary>
        /// Taps a button's screen centre: fires onClick only when that tap reaches this button (see
        /// TapAt) and the button is interactable. Returns whether it fired.
        /// </summary>
        public static bool Tap(Button button)
        {
            if (button == null || button.gameObject == null || !button.gameObject.activeInHierarchy)
            {
                return false;
            }
            return ButtonAt(ScreenCenter((RectTransform)button.transform)) == button && button.Press();
        }

        /// <summary>Taps a screen point (pixels); the Button the tap reaches fires. Returns whether one fired.</summary>
        public static bool TapAt(Vector2 screenPos)
        {
            var button = ButtonAt(screenPos);
            return button != null && button.Press();
        }

        // As the EventSystem hands a tap on: with an EventSystem current and the point on the screen,
        // the nearest active, enabled Button at or above the topmost raycast target there.
        static Button ButtonAt(Vector2 at)
        {
            var es = EventSystem.current;
            if (es == null || !es.isActiveAndEnabled || at.x < 0 || at.y < 0 || at.x >= Screen.width || at.y >= Screen.height)
            {
                return null;
            }
            var hit = EventSystem.GraphicAt(at);
            for (var t = hit == null ? null : hit.transform; t != null; t = t.parent)
            {
                var b = t.GetComponent<Button>();
                if (b != null && b.isActiveAndEnabled)
                {
                    return b;
                }
            }
            return null;
        }

        /// <summary>The pixel centre of a UI element on the screen (e.g. to place the mouse on it).</summary>
        public static Vector2 ScreenCenter(RectTransform rt)
        {
            return rt.ScreenRect().center;
        }

        /// <summary>
        /// Sends one drag phase ("begin", "drag" or "end") to every active, enabled
        /// IBeginDragHandler / IDragHandler / IEndDragHandler on the handler's object, with a
        /// PointerEventData of the given screen position and delta (pixels).
        /// </summary>
        public static void SendDrag(Component handler, string phase, Vector2 position, Vector2 delta)
        {
            if (phase != "begin" && phase != "drag" && phase != "end")
            {
                throw new ArgumentException("phase must be \"begin\", \"drag\" or \"end\": " + phase);
            }
            var data = new PointerEventData { position = position, delta = delta };
            foreach (var c in handler.gameObject.components.ToArray())
            {
                if (c.destroyed || c is Behaviour b && !b.isActiveAndEnabled)
                {
                    continue;
                }
                try
                {
                    if (phase == "begin" && c is IBeginDragHandler begin)
                    {
                        begin.OnBeginDrag(data);
                    }
                    else if (phase == "drag" && c is IDragHandler drag)
                    {
                        drag.OnDrag(data);
                    }
                    else if (phase == "end" && c is IEndDragHandler end)
                    {
                        end.OnEndDrag(data);
                    }
                }
                catch (Exception e)
                {
                    ReportException(e);
                }
            }
        }

        static partial void ResetUI()
        {
            EventSystem.ResetAll();
        }
    }
}
