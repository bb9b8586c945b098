/*
 * A monkey trap that watches the level's first rescuer: while idle it toggles its jump animation
 * every 2–4 s, keeps its stone in hand and checks whether the rescuer is inside the circle of
 * areaRadius around targetPos. If the rescuer enters carrying a fruit on the stretcher, the monkey
 * takes it, shows a banana and a heart and hides the stone; otherwise it throws the stone (pattern
 * 0) or leaps onto the rescuer (pattern 1). Each outcome leaves idle, so the check runs once until
 * Restart stops coroutines, returns the monkey to its perch and shows or hides the stone by
 * pattern. The head turns toward the rescuer every frame.
 */
using System.Collections;
using UnityEngine;

public class Monkey : MonoBehaviour, IRestart
{
    public GameObject monkey;
    public Transform monkeyHead;
    public Transform monkeyHand;
    public GameObject banana;

    public Vector3 targetPos;

    public MonkeyStone stone;

    Animator anim;

    Rescuer rescuer;

    internal State state;

    /// <summary>
    /// Starts at 0, so the first idle frame toggles the jump flag.
    /// </summary>
    float jumpTick;
    bool isJump;
    /// <summary>
    /// Local position captured in Awake, restored by Restart after _JumpDown has moved the monkey.
    /// </summary>
    Vector3 monkeyOriginPos;

    /// <summary>
    /// 0 throws the stone and 1 jumps down; SetData always sets 1.
    /// </summary>
    public int pattern;

    public AnimationCurve jumpDownCurve;

    public GameObject heartIcon;

    private void Awake()
    {
        banana.SetActive(false);
        anim = monkey.GetComponent<Animator>();
        monkeyOriginPos = monkey.transform.localPosition;
    }

    public float areaRadius = 2;

    private void Start()
    {
        // The head-turning in Update reads this rescuer on every frame.
        rescuer = G.level.rescuer0;
    }

    public void Restart()
    {
        // A pounce or hug still running stops, and the monkey goes back up to its perch.
        StopAllCoroutines();
        monkey.transform.localPosition = monkeyOriginPos;
        state = State.idle;

        stone.Restart();
        banana.SetActive(false);

        anim.SetBool("isHug", false);

        // Pattern 1 never throws, so the stone is hidden.
        if( pattern == 1)
        {
            stone.gameObject.SetActive(false);
        }
        else
        {
            stone.gameObject.SetActive(true);
        }

        heartIcon.SetActive(false);
    }

    public void SetData(TrapData data)
    {
        transform.position = data.pos;
        transform.rotation = Quaternion.Euler(0, data.rotation, 0);

        targetPos = data.pos0;

        Vector3 forward = targetPos;
        // The monkey faces targetPos at its own height, so only its yaw changes.
        forward.y = monkey.transform.position.y;
        monkey.transform.LookAt(forward);

        // Levels loaded through SetData always use the pounce pattern.
        pattern = 1;
    }

    public void Update()
    {
        RefreshRotateHead();

        if (state == State.idle)
        {
            CheckIsInArea();

            // The stone follows the hand only while idle; after that it flies or stays where it
            // was.
            stone.transform.position = monkeyHand.position;

            jumpTick -= Time.deltaTime;

            if(jumpTick <= 0)
            {
                // The next toggle comes after a random 2–4 s.
                jumpTick = Random.Range(2f, 4f);

                isJump = !isJump;
                anim.SetBool("isJump", isJump);
            }
        }
    }

    private void RefreshRotateHead()
    {
        Vector3 v0 = monkey.transform.forward.normalized;
        Vector3 v1 = (rescuer.transform.position - monkeyHead.position).normalized;
        // The head tracks the rescuer when the rescuer is within 90 degrees of the body's facing,
        // or during a throw; otherwise it eases back to the body's forward.
        if (Vector3.Angle(v0, v1) < 90 || 
            state == State.shooting || 
            state == State.shooted)
        {
            // The target is halfway between body forward and the rescuer direction, so a rescuer
            // 80 degrees to the side gives a target about 40 degrees over, approached 20% per
            // frame.
            Vector3 target_v = v0 * 0.5f + v1 * 0.5f;
            Vector3 v = Vector3.Lerp(monkeyHead.forward, target_v, 0.2f);
            monkeyHead.forward = v;
        }
        else
        {
            Vector3 v = Vector3.Lerp(monkeyHead.forward, monkey.transform.forward, 0.2f);
            monkeyHead.forward = v;
        }
    }

    void CheckIsInArea()
    {
        Vector3 rescuerPos = rescuer.transform.position;
        // Distance is measured horizontally, with the rescuer's height set to targetPos's height.
        rescuerPos.y = targetPos.y;
        float dis = Vector3.Distance(rescuerPos, targetPos);
        if (dis < areaRadius)
        {
            //进入区域
            GameObject hugObj = G.level.stretcher.carriedObj;
            Fruit fruit = null;
            // The carried object counts as fruit only if it is active and tagged Fruit.
            if(hugObj && hugObj.activeSelf &&hugObj.CompareTag("Fruit"))
            {
                fruit = hugObj.GetComponent<Fruit>();
            }

            if (fruit)
            {
                //抱上了水果
                G.level.stretcher.carriedObj = null;
                Hug(fruit);
            }
            else
            {
                //被扔石头，或者跳下来
                if(this.pattern == 0)
                {
                    Shoot();
                }
                else
                {
                    JumpDown();
                }
            }
        }
    }

    public void Hug(Fruit fruit)
    {
        this.state = State.hug;
        StartCoroutine(HugFruit(fruit));
        this.anim.SetBool("isHug", true);
    }

    IEnumerator HugFruit(Fruit fruit)
    {
        Vector3 startPos = fruit.transform.position;
        // This local shadows the field; the fruit arcs toward the banana, reusing jumpDownCurve
        // for height.
        Vector3 targetPos = banana.transform.position;

        float tick = 0;
        float time = 0.2f;
        while (tick < time)
        {
            tick += Time.deltaTime;
            float t = tick / time;

            Vector3 pos = Vector3.Lerp(startPos, targetPos, t);
            float h = this.jumpDownCurve.Evaluate(t);
            pos.y += h;

            fruit.transform.position = pos;

            yield return null;
        }

        fruit.Hide();
        banana.SetActive(true);
        // State stays hug, so the area check does not run again until Restart.
        this.stone.gameObject.SetActive(false);

        //不再投石头，出现爱心动画
        heartIcon.SetActive(true);
        yield return new WaitForSeconds(1f);
        heartIcon.SetActive(false);
    }

    public void Shoot()
    {
        StartCoroutine(_Shoot());
    }

    IEnumerator _Shoot()
    {
        this.state = State.shooting;

        anim.SetTrigger("Throw");

        // The stone is released 0.08 s after the throw trigger, and MonkeyStone then homes on the
        // rescuer.
        yield return new WaitForSeconds(0.08f);

        this.state = State.shooted;

        stone.Fly();
    }

    public void JumpDown()
    {
        StartCoroutine(_JumpDown());
    }

    IEnumerator _JumpDown()
    {
        this.state = State.fall;

        Vector3 monkeyStartPos = monkey.transform.position;
        Vector3 targetPos = rescuer.transform.position;
        targetPos.y = 0;

        this.anim.SetBool("isJump", false);

        float tick = 0;
        float time = 0.4f;
        while (tick < time)
        {
            tick += Time.deltaTime;
            float t = tick / time;

            // The landing point follows the rescuer at ground level while the rescuer lives and
            // stays fixed once the rescuer is dead; state stays fall afterward.
            if (!rescuer.isDead)
            {
                targetPos = rescuer.transform.position;
                targetPos.y = 0;
            }

            Vector3 pos = Vector3.Lerp(monkeyStartPos, targetPos, t);
            float h = this.jumpDownCurve.Evaluate(t);
            pos.y += h;

            monkey.transform.position = pos;

            yield return null;
        }
    }

    public void OnRenderObject()
    {
        // Draws the trigger circle around targetPos.
        MyGizmos.DrawCircle(this.targetPos, this.areaRadius, Color.blue);
    }

    #region STATE
    public enum State
    {
        idle,
        shooting,
        shooted,
        hug,
        fall,
    } 
    #endregion
}
