/*
 * A stone that, once Fly is called, moves each frame straight toward a point one unit above the
 * level's first rescuer at stoneSpeed units per second; OnHit stops it and frees the rigidbody to
 * fall, and Restart freezes the rigidbody again.
 */
using UnityEngine;

public class MonkeyStone : MonoBehaviour
{
    Rigidbody rigid;

    public bool isFlying;
    public float stoneSpeed = 10;

    public GameObject target;

    private void Awake()
    {
        rigid = GetComponent<Rigidbody>();
    }

    public void Restart()
    {
        this.rigid.constraints = RigidbodyConstraints.FreezeAll;
    }

    private void Update()
    {
        if(isFlying)
        {
            Vector3 p0 = transform.position;
            Vector3 p1 = G.level.rescuer0.transform.position + new Vector3(0, 1, 0);

            // MoveTowards never overshoots; at speed 10 and 60 fps it moves about 0.17 per frame.
            p0 = Vector3.MoveTowards(p0, p1, stoneSpeed * Time.deltaTime);

            transform.position = p0;
        }
    }

    public void Fly()
    {
        isFlying = true;
    }

    public void OnHit()
    {
        isFlying = false;
        this.rigid.constraints = RigidbodyConstraints.None;
    }
}
