/*
 * A mermaid trap that, while the level is in rescue state and it is idle, fires a ring of hearts
 * every heartShootTime seconds and, when SetData gave it a second position, swims between its two
 * stones every swimTime seconds. SetData copies every timing from TrapData and places the stone
 * markers under the level's trap parent. Swim clears the live hearts, follows an arcing path for
 * two seconds, flips currPosIdx and goes back to idle after a short pause; Sing leaves idle, so
 * Update fires nothing further. The stones live outside the mermaid and are destroyed with it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Mermaid : MonoBehaviour
{
	private Animator anim;

    public GameObject singObj;
    public MermaidHeart mermaidHeartPrefab;
    public GameObject stone0;
    /// <summary>
    /// Exists only when a second position is set; its presence is what enables swimming.
    /// </summary>
    internal GameObject stone1;

    float shootHeartTick;

    int heartCount;
    float heartBeginAngle;
    float heartFlyDis;
    float heartFlySpeed;
    float heartShootTime;
    float swimTime;
    float swimTick;

    internal Vector3 pos0;
    internal Vector3 pos1;

    /// <summary>
    /// 0 while at pos0, 1 while at pos1.
    /// </summary>
    internal int currPosIdx;

    /// <summary>
    /// Hearts fired since the last swim, so Swim can remove them.
    /// </summary>
    List<MermaidHeart> hearts = new List<MermaidHeart>();

    public AnimationCurve swimCurve;

    internal State state;

    private void Awake()
	{
		anim = GetComponentInChildren<Animator>();
        singObj.SetActive(false);
        state = State.idle;
    }

    public void SetData(TrapData data)
    {
        transform.position = data.pos;
        transform.localRotation = Quaternion.Euler(0, data.rotation, 0);

        this.pos0 = data.pos;

        stone0.transform.parent = G.level.trapParent;
        stone0.transform.position = pos0 + new Vector3(0.345f, -0.71f, 0);

        // A negative posIdx0 means a single position with no swimming.
        if (data.posIdx0 >= 0)
        {
            pos1 = data.pos0;

            stone1 = Instantiate(stone0);
            stone1.transform.SetParent(G.level.trapParent);
            stone1.transform.position = pos1 + new Vector3(0.345f, -0.71f, 0);
        }

        heartCount = data.heartCount;
        heartBeginAngle = data.heartBeginAngle;
        heartFlyDis = data.heartFlyDis;
        heartFlySpeed = data.heartFlySpeed;
        heartShootTime = data.heartShootTime;
        swimTime = data.swimTime;

        // Starting 0.2 s short of the interval makes the first volley come 0.2 s after rescue
        // begins; with heartShootTime 3 the tick starts at 2.8.
        shootHeartTick = heartShootTime - 0.2f;
    }

    IEnumerator Swim()
    {
        //杀死所有的鱼
        foreach (var heart in hearts)
        {
            // Hearts already destroyed are skipped.
            if (heart)
            {
                heart.Kill();
            }
        }
        hearts.Clear();

        state = State.swim;

        Vector3 fromPos, targetPos;
        if (currPosIdx == 0)
        {
            fromPos = pos0;
            targetPos = pos1;
        }
        else
        {
            fromPos = pos1;
            targetPos = pos0;
        }

        Quaternion quat = transform.rotation;

        float swimTick = 0;
        // This local value shadows the field, so every swim lasts two seconds; data.swimTime only
        // sets the wait between swims.
        float swimTime = 2;
        while (swimTick < swimTime)
        {
            swimTick += Time.deltaTime;
            float t = swimTick / swimTime;

            transform.position = GetSwimPos(fromPos, targetPos, t);
            // Looks at a point 0.1 further along the path so the mermaid faces its direction of
            // travel.
            transform.LookAt(GetSwimPos(fromPos, targetPos, t + 0.1f));

            yield return null;

            anim.SetBool("isSwimming", true);
        }

        anim.SetBool("isSwimming", false);

        transform.position = targetPos;
        // The facing from before the swim is restored on arrival.
        transform.rotation = quat;

        if (currPosIdx == 0)
        {
            currPosIdx = 1;
        }
        else
        {
            currPosIdx = 0;
        }

        // Update's timers stay paused for 0.2 s after arrival, until state returns to idle.
        yield return new WaitForSeconds(0.2f);

        //可以再次攻击
        state = State.idle;
    }

    Vector3 GetSwimPos(Vector3 fromPos, Vector3 targetPos, float f)
    {
        Vector3 p = Vector3.Lerp(fromPos, targetPos, f);
        // Height comes from the curve, not the lerp: a curve value of 0 gives y=-2 and 1 gives
        // y=3.
        p.y = swimCurve.Evaluate(f) * 5 - 2;
        return p;
    }

    private void OnDestroy()
    {
        if (stone0)
            Destroy(stone0.gameObject);

        if (stone1)
            Destroy(stone1.gameObject);
    }

    void Update()
    {
        if (G.level.state != LevelState.rescue)
            return;

        // Sing and swim both pause the heart and swim timers.
        if(this.state != State.idle)
        {
            return;
        }

        shootHeartTick += Time.deltaTime;
        if (shootHeartTick >= heartShootTime)
        {
            shootHeartTick = 0;
            ShootHears();
        }

        if(stone1)
        {
            swimTick += Time.deltaTime;
            if(swimTick >= swimTime)
            {
                swimTick = 0;
                StartCoroutine(Swim());
            }
        }
    }

    public void Sing()
    {
        this.anim.SetBool("isSinging", true);
        this.singObj.SetActive(true);
        this.state = State.sing;
    }

	public void ShootHears()
    {
        float totalAngle = 360;
        // Hearts are spaced evenly around a full circle starting at heartBeginAngle; with 8 hearts
        // they are 45 degrees apart.
        float dAngle = totalAngle / heartCount;

        Vector3 pos = transform.position;
        // Every heart starts at height 0.75 above the mermaid's position.
        pos.y = 0.75f;

        for (int i = 0; i < heartCount; i++)
        {
            float angle = dAngle * i;

            var heart = Instantiate(mermaidHeartPrefab);
            heart.mermaid = this;
            heart.dir = Quaternion.Euler(0, heartBeginAngle + angle, 0) * Vector3.forward;
            heart.speed = heartFlySpeed;
            heart.maxFlyDis = heartFlyDis;
            heart.originPos = pos;

            heart.transform.SetParent(G.level.trapParent);
            heart.transform.position = pos;

            hearts.Add(heart);
        }
    }

    #region STATE
    public enum State
    {
        idle,
        sing,
        swim,
    } 
    #endregion
}
