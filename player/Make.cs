// Small builders for the scene and prefab objects: game objects, blank models, colliders, bodies,
// materials, curves, and UI elements laid out on the 1080x1920 reference canvas.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace HeadlessPlayer
{
    internal static class Make
    {
        internal static readonly Vector2 Zero = new Vector2(0f, 0f);
        internal static readonly Vector2 One = new Vector2(1f, 1f);
        internal static readonly Vector2 Center = new Vector2(0.5f, 0.5f);
        internal static readonly Vector2 Top = new Vector2(0.5f, 1f);
        internal static readonly Vector2 Bottom = new Vector2(0.5f, 0f);
        internal static readonly Vector2 TopLeft = new Vector2(0f, 1f);
        internal static readonly Vector2 TopRight = new Vector2(1f, 1f);
        internal static readonly Vector2 BottomLeft = new Vector2(0f, 0f);

        /// <summary>
        /// Creates a named object with a local position. With no parent, the object sits at the
        /// scene root, so the local position is also its world position.
        /// </summary>
        internal static GameObject Go(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f)
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                // Passing false keeps local rotation and scale at identity relative to the parent.
                // A child of a scaled parent therefore takes on the parent's scale. For example,
                // Steam's Img under its 3x1x3 Shape ends up 3x1x3 in world space.
                go.transform.SetParent(parent, false);
            }
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        /// <summary>
        /// Reads parent.transform, so a null GameObject throws here. Callers that want the scene
        /// root write (Transform)null so that the Transform overload is chosen instead.
        /// </summary>
        internal static GameObject Go(string name, GameObject parent, float x = 0f, float y = 0f, float z = 0f)
        {
            return Go(name, parent.transform, x, y, z);
        }

        /// <summary>A child with a blank mesh and a renderer (placeholder art).</summary>
        internal static GameObject Model(string name, GameObject parent, float x = 0f, float y = 0f, float z = 0f)
        {
            var go = Go(name, parent, x, y, z);
            // Each model gets its own new Mesh and a material named after the object, so no two
            // models share a mesh or material instance.
            go.AddComponent<MeshFilter>().mesh = new Mesh { name = name };
            go.AddComponent<MeshRenderer>().sharedMaterial = Mat(name);
            return go;
        }

        /// <summary>
        /// Sets the tag and returns the same object, so a creation call can be wrapped inline, as
        /// in Tagged(Model(...), "Monkey").
        /// </summary>
        internal static GameObject Tagged(GameObject go, string tag)
        {
            go.tag = tag;
            return go;
        }

        internal static Material Mat(string name)
        {
            return new Material { name = name };
        }

        /// <summary>
        /// Appends the index to the base name, so Mats("Earth", 5) gives Earth0 to Earth4. A count
        /// of zero gives an empty array, and a negative count throws when the array is allocated.
        /// </summary>
        internal static Material[] Mats(string name, int count)
        {
            var mats = new Material[count];
            for (int i = 0; i < count; i++)
            {
                mats[i] = Mat(name + i);
            }
            return mats;
        }

        /// <summary>
        /// Uses the same naming as Mats, so each sprite is a fresh, separately named instance, for
        /// example RescuerSkinPageSkin0 to RescuerSkinPageSkin8 for a count of 9.
        /// </summary>
        internal static Sprite[] Sprites(string name, int count)
        {
            var sprites = new Sprite[count];
            for (int i = 0; i < count; i++)
            {
                sprites[i] = new Sprite { name = name + i };
            }
            return sprites;
        }

        /// <summary>A curve through (time, value) pairs.</summary>
        internal static AnimationCurve Curve(params float[] timeValue)
        {
            // The integer division drops an odd trailing number. Curve(0, 0, 0.5, 1, 1, 0) gives
            // three keys, (0, 0), (0.5, 1) and (1, 0): a rise to 1 at half time and back to 0.
            var keys = new Keyframe[timeValue.Length / 2];
            for (int i = 0; i < keys.Length; i++)
            {
                keys[i] = new Keyframe(timeValue[2 * i], timeValue[2 * i + 1]);
            }
            return new AnimationCurve(keys);
        }

        /// <summary>
        /// centerY raises the sphere along the local y axis. With radius 0.5 and centerY 0.5, the
        /// sphere spans y 0 to 1, resting on the object's origin.
        /// </summary>
        internal static SphereCollider Sphere(GameObject go, float radius, bool trigger, float centerY = 0f)
        {
            var c = go.AddComponent<SphereCollider>();
            c.radius = radius;
            c.center = new Vector3(0f, centerY, 0f);
            c.isTrigger = trigger;
            return c;
        }

        internal static BoxCollider Box(GameObject go, Vector3 size, Vector3 center, bool trigger)
        {
            var c = go.AddComponent<BoxCollider>();
            c.size = size;
            c.center = center;
            c.isTrigger = trigger;
            return c;
        }

        /// <summary>An upright capsule standing on the object's origin.</summary>
        internal static CapsuleCollider Capsule(GameObject go, float radius, float height, bool trigger)
        {
            var c = go.AddComponent<CapsuleCollider>();
            c.radius = radius;
            c.height = height;
            // Centring at half the height puts the capsule's base on the origin. A height of 1.8
            // gives a centre of 0.9, so the capsule spans y 0 to 1.8.
            c.center = new Vector3(0f, height * 0.5f, 0f);
            c.isTrigger = trigger;
            return c;
        }

        internal static Rigidbody Body(GameObject go)
        {
            var rb = go.AddComponent<Rigidbody>();
            // FreezeAll blocks every position and rotation axis, so the physics solver never moves
            // or turns the body. Its colliders still take part in contacts.
            rb.constraints = RigidbodyConstraints.FreezeAll;
            return rb;
        }

        /// <summary>A UI object: anchors, anchored position, size and pivot on its parent's rect.</summary>
        internal static RectTransform Ui(string name, Transform parent, Vector2 anchorMin, Vector2 anchorMax,
            Vector2 pos, Vector2 size, Vector2? pivot = null)
        {
            var go = new GameObject(name);
            // Adding a RectTransform replaces the plain Transform, so the object is laid out by
            // the parent's rect rather than by a local position.
            var rt = go.AddComponent<RectTransform>();
            if (parent != null)
            {
                rt.SetParent(parent, false);
            }
            rt.anchorMin = anchorMin;
            rt.anchorMax = anchorMax;
            // When no pivot is given it is the centre (0.5, 0.5), so the anchored position places
            // the rect's middle.
            rt.pivot = pivot ?? Center;
            rt.anchoredPosition = pos;
            // With point anchors (min equal to max), sizeDelta is the absolute size. With
            // stretched anchors it is added to the anchored span, so Zero makes the rect exactly
            // that span.
            rt.sizeDelta = size;
            return rt;
        }

        /// <summary>A UI object anchored at one point.</summary>
        internal static RectTransform Ui(string name, Transform parent, Vector2 anchor, float x, float y, float w, float h)
        {
            // x and y offset the rect's centre from a single anchor point. With TopLeft and (100,
            // -260), the centre sits 100 right of and 260 below the parent's top-left corner.
            return Ui(name, parent, anchor, anchor, new Vector2(x, y), new Vector2(w, h));
        }

        /// <summary>A UI object that covers its parent.</summary>
        internal static RectTransform Full(string name, Transform parent)
        {
            // Anchors from Zero to One, with zero offset and zero sizeDelta, make the rect
            // coincide with the parent's rect whatever its size.
            return Ui(name, parent, Zero, One, Zero, Zero);
        }

        /// <summary>
        /// raycast decides whether the image catches pointer hits. Each image gets its own new
        /// sprite named after the rect, and the colour is set only when one is given, otherwise
        /// Image's default stays.
        /// </summary>
        internal static Image Img(RectTransform rt, bool raycast, Color? color = null)
        {
            var img = rt.gameObject.AddComponent<Image>();
            img.raycastTarget = raycast;
            img.sprite = new Sprite { name = rt.name };
            if (color.HasValue)
            {
                img.color = color.Value;
            }
            return img;
        }

        internal static Image Img(string name, Transform parent, Vector2 anchor, float x, float y, float w, float h, bool raycast = false)
        {
            return Img(Ui(name, parent, anchor, x, y, w, h), raycast);
        }

        /// <summary>A button with its own Image (raycast target), as uGUI makes one.</summary>
        internal static Button Btn(RectTransform rt)
        {
            // The button's own image is made a raycast target; without one, nothing on the object
            // would be hit by a tap for the Button to receive.
            Img(rt, true);
            return rt.gameObject.AddComponent<Button>();
        }

        internal static Button Btn(string name, Transform parent, Vector2 anchor, float x, float y, float w, float h)
        {
            return Btn(Ui(name, parent, anchor, x, y, w, h));
        }

        internal static TextMeshProUGUI Text(string name, Transform parent, string text, Vector2 anchor, float x, float y,
            float w, float h, TextAlignmentOptions alignment = TextAlignmentOptions.Center)
        {
            var label = Ui(name, parent, anchor, x, y, w, h).gameObject.AddComponent<TextMeshProUGUI>();
            label.text = text;
            label.alignment = alignment;
            // Labels never catch hits. A label laid over a button, such as TopBar's LevelLabel on
            // top of LevelBtn at the same rect, therefore lets taps through to the button.
            label.raycastTarget = false;
            return label;
        }

        internal static GameObject Inactive(GameObject go)
        {
            // Deactivates the object and returns it, so it can wrap a build call; several pages
            // are built active and deactivated last this way.
            go.SetActive(false);
            return go;
        }
    }
}
