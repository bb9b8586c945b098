/*
 * A thrown weapon. It stays frozen until Fly, then moves forward at speed each frame, re-aiming at
 * its target's centre of mass, or the target's position, when a target is set. OnHit runs on
 * entering a Rock-tagged trigger or when called from outside. It unfreezes the rigidbody, knocks
 * the spear away and upward, marks it dead and shrinks it after a second. Restart refreezes it and
 * restores its scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Spear : MonoBehaviour
{
    [System.NonSerialized]
    public Rigidbody rigid;
    [System.NonSerialized]
    public bool isDanger;
    public bool isFlying;
    internal float speed = 24;
    [System.NonSerialized]
    public GameObject target;

    [System.NonSerialized]
    public bool isDead;

    public GameObject model0;
    public GameObject model1;


    void Awake()
    {
        rigid = GetComponent<Rigidbody>();
        SetWeapon("");
    }

    public void SetWeapon(string weaponName)
    {
        int modelIndex = 0;
        // Empty, "spear" and unrecognised names select model0; "boomerang" selects model1.
        if(string.IsNullOrEmpty(weaponName))
        {
            modelIndex = 0;
        }
        else if(weaponName == "spear")
        {
            modelIndex = 0;
        }
        else if (weaponName == "boomerang")
        {
            modelIndex = 1;
        }
        else if (weaponName == "axe")
        {
            modelIndex = 2;
        }
        else
        {
            modelIndex = 0;
        }

        model0.SetActive(modelIndex == 0);
        model1.SetActive(modelIndex == 1);
    }

    public void Restart()
    {
        // FreezeAll stops physics from moving the spear, since Update sets its transform directly.
        rigid.constraints = RigidbodyConstraints.FreezeAll;
        transform.localScale = Vector3.one;
        isDanger = false;
        isFlying = false;
        isDead = false;
        // A pending shrink from an earlier hit must not reach the restarted spear.
        StopAllCoroutines();
    }
    
    void Update()
    {
        if (isFlying && !isDead)
        {
            if (target)
            {
                Vector3 targetPos = target.transform.position;
                var body = target.GetComponent<Rigidbody>();
                if (body)
                {
                    targetPos = body.worldCenterOfMass;
                }
                // Re-aimed every frame, so the spear homes on a moving target.
                transform.forward = targetPos - transform.position;
            }
            // At speed 24 and 60 frames per second, that is 0.4 units per frame.
            transform.position += transform.forward * speed * Time.deltaTime;
            if(model1.activeSelf)
            {
                // The boomerang model spins five turns per second about its local X axis.
                model1.transform.localRotation *= Quaternion.Euler(5 * 360 * Time.deltaTime, 0, 0);
            }
        }
    }

    public void Fly()
    {
        isFlying = true;
    }
    
    public void OnHit(Component comp)
    {
        rigid.constraints = RigidbodyConstraints.None;

        if (comp)
        {
            Vector3 vel = transform.position - comp.transform.position;
            // With d the unit direction away from the hit object, the change is 0.4·d plus 1.6
            // upward, applied at the hit object's position.
            vel = (vel.normalized * 0.2f + Vector3.up * 0.8f)*2;
            rigid.AddForceAtPosition(vel, comp.transform.position, ForceMode.VelocityChange);
        }
        StartCoroutine(_Dead());
        isDanger = false;
        // isDead stops Update's steering, leaving the now-unfrozen rigidbody to fall under
        // physics.
        isDead = true;
    }

    IEnumerator _Dead()
    {
        // Waits 1 s, then scales to zero over 0.2 s; the object itself stays active.
        yield return new WaitForSeconds(1);
        var t = transform.DOScale(Vector3.zero, 0.2f);
        yield return t.WaitForCompletion();
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("Rock"))
        {
            OnHit(other);
        }
    }
}
