/*
 * A heart projectile that moves along dir each frame and destroys itself once more than maxFlyDis
 * from originPos; OnHit fades and grows it, Kill shrinks it, and both stop it moving before
 * destroying it after the tween.
 */
using UnityEngine;

using DG.Tweening;

public class MermaidHeart : MonoBehaviour
{
    public Vector3 dir;
    public float speed;
    public Vector3 originPos;
    public float maxFlyDis;
    public Mermaid mermaid;

    Material mat;

    public GameObject heart;

    private void Awake()
    {
        Renderer r = GetComponentInChildren<Renderer>();
        // The material is a per-renderer instance, destroyed in OnDestroy.
        mat = r.material;
    }

    bool doFly = true;
    void Update()
    {
        if (!doFly)
            return;

        Vector3 newPos = transform.position;
        // The step is speed units per frame, not per second.
        newPos += dir * speed;
        transform.position = newPos;

        Vector3 deltaPos = originPos - newPos;
        // Squared distances are compared to skip a square root: maxFlyDis 5 compares against 25.
        float newDis = deltaPos.sqrMagnitude;
        if (newDis > maxFlyDis * maxFlyDis)
        {
            Destroy(gameObject);
        }
    }

    public void OnHit()
    {
        doFly = false;
        mat.DOColor(new Color(1, 1, 1, 0), 0.4f);
        heart.transform.DOScale(2, 0.4f);
        Destroy(gameObject, 0.4f);
    }

    public void Kill()
    {
        doFly = false;
        heart.transform.DOScale(0, 0.2f);
        Destroy(gameObject, 0.2f);
    }

    private void OnDestroy()
    {
        Destroy(mat);
    }
}
