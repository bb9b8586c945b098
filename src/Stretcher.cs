/*
 * Keeps a stretcher between two rescuers: it sits at their midpoint at their averaged spin height,
 * faces rescuer0, and drags the sufferer and any carried object along. Showpiece stretchers follow
 * their two showpiece rescuers instead, without scaling or carrying. Placement runs in both Update
 * and LateUpdate, so the last one each frame comes after other scripts' Update moves.
 */
using UnityEngine;

public class Stretcher : MonoBehaviour
{
    Rescuer rescuer0;
    Rescuer rescuer1;
    Sufferer sufferer;

    public Transform handle00;
    public Transform handle01;
    public Transform handle10;
    public Transform handle11;
    internal Collider coll;
    internal Rigidbody rigid;

    internal bool isCarrySufferer;
    public GameObject carriedObj;
    bool isDead;

    public ShowPieceRescuer showPieceRescuer0;
    public ShowPieceRescuer showPieceRescuer1;
    public bool isShowpiece;

    void Awake()
    {
        rigid = GetComponent<Rigidbody>();
        coll = GetComponent<Collider>();
    }

    void Start()
    {
        // Showpiece stretchers never read the level's rescuers or sufferer.
        if (!isShowpiece)
        {
            rescuer0 = G.level.rescuer0;
            rescuer1 = G.level.rescuer1;
            sufferer = G.level.sufferer;
        }
        isDead = false;
    }

    public void Restart()
    {
        isDead = false;
        carriedObj = null;
        coll.isTrigger = false;
    }

    public void Update()
    {
        if (isShowpiece)
        {
            RefreshPositionShowPiece();
        }
        else
        {
            RefreshPosition();
        }
    }

    public void LateUpdate()
    {
        if (isShowpiece)
        {
            RefreshPositionShowPiece();
        }
        else
        {
            RefreshPosition();
        }
    }

    void RefreshPositionShowPiece()
    {
        Vector3 p = (showPieceRescuer0.transform.position + showPieceRescuer1.transform.position)/2;
        p.y = (showPieceRescuer0.GetSpinPos().y + showPieceRescuer1.GetSpinPos().y) / 2;
        transform.position = p;
        Vector3 look = showPieceRescuer0.transform.position;
        look.y = p.y;
        transform.LookAt(look);
    }

    void RefreshPosition()
    {
        // Shortens the stretcher along Z as the rescuers close in; e.g. 1.5 apart against an
        // original 3 gives 0.5, held within 0.2 to 1.
        float ratio = G.nav.twoRescuerDis / G.nav.originTwoRescuerDis;
        ratio = Mathf.Clamp(ratio, 0.2f, 1f);
        transform.localScale = new Vector3(1f,1f,ratio);

        // Scaling still applies after Dead, but position and carried objects freeze.
        if (!isDead)
        {
            Vector3 p = (rescuer0.transform.position + rescuer1.transform.position) / 2;
            p.y = (rescuer0.GetSpinPos().y + rescuer1.GetSpinPos().y) / 2;
            transform.position = p;
            Vector3 look = rescuer0.transform.position;
            look.y = p.y;
            transform.LookAt(look);

            if (isCarrySufferer)
            {
                sufferer.transform.position = transform.position;
                // The sufferer is turned half round relative to the stretcher's facing.
                sufferer.transform.rotation = transform.rotation * Quaternion.Euler(0f,180f,0f);
            }

            if (carriedObj)
            {
                carriedObj.transform.position = transform.position;
            }
        }
    }

    public void Dead()
    {
        isDead = true;
    }
}
