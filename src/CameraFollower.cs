/*
 * Places the camera at a target point plus an offset, and the pattern field chooses where that
 * target comes from. In play mode, Awake sets targetPos to the current position minus the offset,
 * so the camera starts where it was placed, and Update then recomputes the position every frame.
 * Because the component runs in edit mode, Update also serves as an editor tool outside play mode:
 * ticking assignOffsetByFloor measures the offset from the point the camera looks at on the y=0
 * plane, then clears the flag.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraFollower : MonoBehaviour
{
    public enum Pattern
    {
        targetOnly,
        target_rescuer,
        finger,
        from_to,
    }

    [Range(0, 2)]
    public float offsetScale = 1;

    internal Pattern pattern;
    public Vector3 offset;
    public Vector3 targetPos;
    public GameObject targetObj0;
    public GameObject targetObj1;

    //from_to
    public Vector3 fromPos;
    public Vector3 toPos;

    //手指
    public bool useFingerPos;
    public Vector3 fingerObj0;
    public Vector3 fingerObj1;

    //编辑器工具
    public bool assignOffsetByFloor;
    public bool assignOffsetByTargetObj;

    public float shiftValue;

    internal Camera camera;

    void Awake()
    {
        if (Application.isPlaying)
        {
            targetPos = transform.position - offset;
        }
        camera = this.GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Application.isPlaying)
        {
            RefreshCamPos();
        }
        else
        {
            if (assignOffsetByFloor)
            {
                assignOffsetByFloor = false;
                //在编辑器下，计算一下摄像机离地面的offset
                Ray ray = new Ray(transform.position, transform.forward);
                Plane floor = new Plane(Vector3.up, 0);
                float rayDistance;
                floor.Raycast(ray, out rayDistance);
                var floorCenter = ray.GetPoint(rayDistance);
                offset = transform.position - floorCenter;
            }

            if (assignOffsetByTargetObj)
            {
                assignOffsetByTargetObj = false;
            }
        }
    }

    public void RefreshCamPos(float customRatio = -1)
    {
        float ratio = (float)Screen.width / Screen.height;
        // Example: a 1080x2340 portrait screen gives a ratio of 0.4615 and a scale of
        // 0.5625/0.4615 ≈ 1.22, which pulls the camera back about 22%. Screens at 9:16 or wider
        // clamp the scale to 1.
        float scale = 9f / 16f / ratio;
        if (scale < 1)
        {
            scale = 1;
        }

        var target = targetPos;
        if (pattern == Pattern.target_rescuer)
        {
            //计算两个目标的中心点
            if (targetObj0 && targetObj1)
            {
                Vector3 pos = (targetObj0.transform.position + targetObj1.transform.position) / 2;
                // With shiftValue at 0 the camera keeps the stored target, and at 1 it uses the
                // midpoint of both objects; if either object is missing, the stored target stays.
                target = Vector3.Lerp(targetPos, pos, shiftValue);
            }
        }
        else if (pattern == Pattern.from_to)
        {
            target = Vector3.Lerp(fromPos, toPos, shiftValue);
        }
        else if(pattern == Pattern.finger)
        {
            // Each call moves the fingerObj0 field a frame-time fraction toward fingerObj1, which
            // smooths how the camera follows.
            fingerObj0 = Vector3.Lerp(fingerObj0, fingerObj1, 0.4f * Time.deltaTime);
            target = fingerObj0;
        }

        // A positive customRatio replaces the screen-based scale entirely; the default of -1 keeps
        // the computed scale.
        if (customRatio > 0)
        {
            scale = customRatio;
        }

        transform.position = target + offset * offsetScale * scale;
    }
}
