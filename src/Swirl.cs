/*
 * Whirlpool trap: once activated it drags the given rigidbodies, plus scrap pieces spawned on the
 * floor, in a spiral toward a center point that sinks over time. Active resets the sink timer,
 * shows the splash and paints the first farm layer around the center. The visual quad spins at 360
 * degrees per second whether or not the trap is active.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Swirl : MonoBehaviour
{
    public float radius = 1f;
    internal bool isActive;
    List<Rigidbody> rigidsInside = new List<Rigidbody>();

    public SwirlScrap scrapPrefab;
    public GameObject swirlQuad;
    float swirlAngle;

    public float deadTick;

    public GameObject splash;

    void Awake()
    {
        splash.SetActive(false);
    }

    void Start()
    {
    }

    void OnRenderObject()
    {
        MyGizmos.DrawCircle(transform.position, radius * transform.localScale.x, Color.blue);
    }

    public void SetData(TrapData data)
    {
        // Raised 0.5 above the trap position; the data scale becomes the radius, which is later
        // multiplied by the X scale.
        transform.position = new Vector3(data.pos.x, data.pos.y + 0.5f, data.pos.z);
        radius = data.scale;
    }

    void Update()
    {
        if (isActive)
        {
            deadTick += Time.deltaTime;
        }


        swirlAngle += 360f * Time.deltaTime;
        swirlQuad.transform.localRotation = Quaternion.Euler(90f, 0f, swirlAngle);
    }

    void FixedUpdate()
    {
        if (isActive)
        {
            foreach (var rigid in rigidsInside)
            {
                // Skips entries whose objects have been destroyed.
                if (rigid == null) continue;

                if (rigid.CompareTag("SwirlScrap"))
                {
                    rigid.AddTorque(new Vector3(0f, -1600f, 0f));
                    Vector3 p;
                    p = rigid.position;
                    Vector3 pCenter = transform.position;
                    // The pull target sinks with time; e.g. after 0.5 s scraps aim at depth -2 and
                    // other bodies at -1.5.
                    pCenter.y = deadTick * -4f;
                    // Moves a fixed fraction of the gap each step; at a 0.02 s step that is 4% for
                    // scraps and 14% for other bodies.
                    p = Vector3.Lerp(p, pCenter, 2f * Time.fixedDeltaTime);

                    Vector3 forceDir;
                    forceDir = transform.position - rigid.position;
                    forceDir.y = 0f;
                    // Rotating the horizontal direction to the center by 90 degrees gives a
                    // tangent, which makes the orbit.
                    forceDir = Quaternion.Euler(0f, 90f, 0f) * forceDir.normalized;
                    p += forceDir * 2f * Time.fixedDeltaTime;

                    rigid.position = p;
                    // Velocity is cleared because position is driven directly each step.
                    rigid.velocity = Vector3.zero;
                }
                else
                {
                    rigid.AddTorque(new Vector3(0f, -1600f, 0f));
                    Vector3 p;
                    p = rigid.position;
                    Vector3 pCenter = transform.position;
                    pCenter.y = deadTick * -3f;
                    p = Vector3.Lerp(p, pCenter, 7f * Time.fixedDeltaTime);

                    Vector3 forceDir;
                    forceDir = transform.position - rigid.position;
                    forceDir.y = 0f;
                    forceDir = Quaternion.Euler(0f, 90f, 0f) * forceDir.normalized;
                    p += forceDir * 7f * Time.fixedDeltaTime;

                    rigid.position = p;
                    rigid.velocity = Vector3.zero;
                }
            }
        }
    }

    public void Active(params Rigidbody[] rigids)
    {
        rigidsInside.Clear();
        rigidsInside.AddRange(rigids);
        rigidsInside.AddRange(CreateScraps(10));
        isActive = true;
        deadTick = 0f;

        splash.SetActive(true);

        var level = G.level;
        // Painting is skipped when the level, its farm group or a first layer is missing;
        // activation and splash still apply.
        if (level == null) return;
        var farmGroup = level.farmGroup;
        if (farmGroup == null) return;
        var layers = farmGroup.layers;
        if (layers == null || layers.Length < 1) return;
        layers[0].GetComponent<FarmPaint>().Paint(transform.position, radius * transform.localScale.x * 0.7f, true, false);
    }

    public List<Rigidbody> CreateScraps(int count)
    {
        Collider[] floorColliders = new Collider[1];
        int floorMask = LayerMask.GetMask("Floor");
        var rigids = new List<Rigidbody>();

        for (int i = 0; i < count; i++)
        {
            // Picks a point within 0.7 of the drawn radius and drops it to floor height.
            Vector3 offset = Random.insideUnitSphere * radius * transform.localScale.x * 0.7f;
            Vector3 p = transform.position + offset;
            p.y = -0.25f;
            // Keeps the point only if a Floor collider lies within 0.1, so fewer than count
            // scraps, possibly none, can be returned; a one-slot buffer is enough to tell.
            int num = Physics.OverlapSphereNonAlloc(p, 0.1f, floorColliders, floorMask);
            if (num > 0)
            {
                var scrap = Instantiate(scrapPrefab);
                scrap.transform.SetParent(G.level.trapParent);
                scrap.transform.position = p;
                rigids.Add(scrap.rigid);
            }
        }
        return rigids;
    }
}
