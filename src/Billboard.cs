using UnityEngine;

/// <summary>
/// 箭头始终朝向屏幕方向
/// </summary>
public class Billboard : MonoBehaviour
{
    Camera cam;
	// Use this for initialization
	void Awake () {
        cam = Camera.main;
        transform.GetChild(0).transform.localRotation = Quaternion.Euler(0, 180, 0);
        // Aim once here so the first frame is already facing the camera before Update runs.
        transform.LookAt(cam.transform.position);
    }

    // Update is called once per frame
    void Update()
    {
        transform.LookAt(cam.transform.position);
    }
}
