/*
 * A placed bomb whose trigger radius grows with its scale. A beast touching it calls Explode,
 * which marks it spent and plays its animation.
 */
using UnityEngine;

public class Bomb : MonoBehaviour {
    public GameObject obj;
    public Animator anim;

    private SphereCollider sphereCollider;

    internal bool hasExploded;

    private void Awake() {
        sphereCollider = GetComponent<SphereCollider>();
    }

    public void Explode() {
        hasExploded = true;
        anim.SetTrigger("Action");
    }

    public void SetData(TrapData data) {
        transform.position = data.pos;
        obj.transform.localScale = new Vector3(data.scale, data.scale, data.scale);
        // The radius covers the model plus a margin: scale 2 gives 2·0.5+0.3 = 1.3.
        sphereCollider.radius = data.scale * 0.5f + 0.3f;
    }

    private void OnRenderObject() {
        if (!hasExploded) {
            // The blue outline is drawn only until the bomb goes off.
            MyGizmos.DrawCircle(transform.position, sphereCollider.radius, Color.blue);
        }
    }
}
