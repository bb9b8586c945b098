/*
 * Tornado that shuttles between originPos and wanderPos while spinning its model. Restart puts it
 * at a random point on that segment with a random heading and spin, and marks it dangerous. Active
 * hands it rigidbodies, clears the danger flag and starts a wind-down in which it slows, stops,
 * then shrinks away while pulling and lifting the bodies.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tornado : MonoBehaviour, IRestart
{
    public GameObject model;
    int dir = +1;
    public float speed = 1f;
    internal Vector3 originPos;

    Vector3 wanderPos;

    float rotate;

    List<Rigidbody> rigidsInTornado = new List<Rigidbody>();

    public bool isDanger;

    bool isActive;
    float tornadoForce;

    float deadTick;

    void Awake()
    {
        originPos = transform.position;
    }

    public void SetData(TrapData data)
    {
        // The data position becomes both the current and home position, replacing the one taken in
        // Awake.
        originPos = transform.position = data.pos;
        wanderPos = data.pos0;
    }

    void Start()
    {
        Restart();
    }

    public void Restart()
    {
        transform.position = Vector3.Lerp(originPos, wanderPos, Random.value);
        dir = Random.value > 0.5f ? 1 : -1;
        rotate = Random.Range(0, 360);
        transform.localScale = Vector3.one;

        isActive = false;
        rigidsInTornado.Clear();
        deadTick = 0f;
        isDanger = true;
    }

    public void Active(params Rigidbody[] rigids)
    {
        rigidsInTornado.Clear();
        rigidsInTornado.AddRange(rigids);
        isActive = true;

        tornadoForce = 50f;

        isDanger = false;
    }

    void Update()
    {
        if (isActive)
        {
            deadTick += Time.deltaTime * 1.5f;
            // deadTick rises 1.5 per second; movement factor p reaches 0 at deadTick 1, about 0.67
            // s, and scale only starts falling then, reaching 0 at deadTick 2, about 1.33 s, so it
            // stops before it shrinks.
            float scale = Mathf.Clamp01(2f - deadTick);
            transform.localScale = Vector3.one * scale;
        }

        float p = Mathf.Clamp01(1f - deadTick);

        if (dir > 0)
        {
            Vector3 temp = transform.position;
            temp = Vector3.MoveTowards(temp, wanderPos, speed * p * Time.deltaTime);
            transform.position = temp;
            {
                const float minDis = 0.1f;
                float dis = Vector3.Distance(temp, wanderPos);
                // Turns back once within 0.1 of the endpoint.
                if (dis < minDis)
                {
                    dir = -1;
                }
            }
        }
        else
        {
            Vector3 temp = transform.position;
            temp = Vector3.MoveTowards(temp, originPos, speed * p * Time.deltaTime);
            transform.position = temp;
            {
                const float minDis = 0.1f;
                float dis = Vector3.Distance(temp, originPos);
                if (dis < minDis)
                {
                    dir = +1;
                }
            }
        }

        rotate += Time.deltaTime * 120f;
        model.transform.localRotation = Quaternion.Euler(-90f, 0f, rotate);

        if(isActive)
        {
            foreach(var rigid in rigidsInTornado)
            {
                Vector3 diff = transform.position - rigid.position;
                diff.y = 0f;
                // Aims 30 degrees off the center about Y, so bodies are drawn in on a curve;
                // adding up lifts them.
                diff = Quaternion.Euler(0f, 30f, 0f) * diff;

                //ゆるやかな引力で引き寄せ
                Vector3 dir = (diff.normalized * 2f + Vector3.up).normalized;
                // A constant 30-unit force each frame, on top of the FixedUpdate force.
                Vector3 force = dir * 30f;
                rigid.AddForce(force);
            }
        }

        //竜巻の終了時、回転力が0に落ち着く
        if(tornadoForce > 0f)
        {
            // Drops from 50 to about 0 over roughly 1 s after Active.
            tornadoForce -= 50f * Time.deltaTime;
        }
    }

    void FixedUpdate()
    {
        if(isActive)
        {
            foreach (var rigid in rigidsInTornado)
            {
                Vector3 diff = transform.position - rigid.position;
                diff.y = 0f;
                diff = (Quaternion.Euler(0f, 30f, 0f) * diff.normalized);
                diff = (diff * 2f + Vector3.up).normalized * tornadoForce;
                // Applied at the tornado's position rather than the body's center, so it also
                // turns the body.
                rigid.AddForceAtPosition(diff,transform.position);
            }
        }
    }

    void OnRenderObject()
    {
        MyGizmos.DrawLine(originPos, wanderPos, Color.blue);
    }
}
