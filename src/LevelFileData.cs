/*
 * Serializable description of one level: grid dimensions and layers, terrain lumps, camera and
 * ocean settings, a help-me marker, and the helicopter, rescuer, sufferer and trap entities.
 * TrapData extends EntityData with tuning fields that different trap kinds use. Fields marked
 * NonSerialized are left out when the data is saved or loaded.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelFileData
{
    public int width;
    public int height;
    public int layerCount;
    /// <summary>
    /// Unity's JsonUtility does not serialize multidimensional arrays, so this grid is missing from
    /// JsonUtility output such as DataTest's log.
    /// </summary>
    public byte[,] grid;
    public Lump[] lumps;
    public int cameraFollow;
    public int theme;
    public int ocean;
    public float oceanFoam;
    public int oceanTex;
    public float oceanScale = 1;

    public int tutorID = -1;

    public Vector2Ser helpMePos = new Vector2Ser(86, -217);
    public int helpMeDirH = 1;
    public int helpMeDirV = 1;

    public EntityData helicopter;
    public EntityData rescuer;
    public EntityData sufferer;
    public TrapData[] traps;
}

[Serializable]
public class TrapData : EntityData
{
    /// <summary>
    /// A free-form string that selects the trap kind; DataTest uses "vulcano" and "steam".
    /// </summary>
    public string type;

    //--固定有方向--
    public int flip; //炸弹 怪物的朝向
    public float angle;

    //--含比重有方向--
    public float radius; //追捕骑兵 和 追捕炮手的 追捕圈的半径

    //--被用于具体的控件上的--
    public float radiusMin;
    public float radiusMax;

    public float angleMin;
    public float angleMax;

    public int pattern; //骷髅炮 样式

    public float rockAmount; //大石块数量

    public float interval0; //时间间隔
    public float interval1; //时间间隔

    /// <summary>
    /// These are excluded from serialization, so after loading they hold zero vectors until code
    /// assigns them.
    /// </summary>
    [NonSerialized]
    public Vector3 pos0; //追捕圈区域的随机点
    [NonSerialized]
    public Vector3 pos1; //追捕圈区域的随机点
    [NonSerialized]
    public Vector3 pos2; //追捕圈区域的随机点
    [NonSerialized]
    public Vector3 pos3; //追捕圈区域的随机点

    public float rotation1;
    public float rotation2;
    public float rotation3; //方向

    public float rotateInterval0; //被data导出
    public float rotateInterval1;
    public float rotateInterval2;
    public float rotateInterval3;

    //--只用于界面-
    public float radius0 = -1;
    public float radius1 = -1;
    public float radius2 = -1;
    public float radius3 = -1; //追捕圈区域的半径

    public int posIdx0 = -1;
    public int posIdx1 = -1;
    public int posIdx2 = -1;
    public int posIdx3 = -1; //追捕圈区域的随机点

    public string weapon; //火炮或捕兵时的武器
    public float speed; //移动速度

    public float swimRadius; //眨眼小螃蟹在自身周围巡回

    public bool isUndead;
    public float heartBeginAngle;

    public int heartCount = 4;

    public float heartFlyDis = 8; //爱心飞行的距离 ，时间固定
    public float heartFlySpeed = 0.12f; //爱心飞行的速度

    public float heartShootTime = 2f; //间隔多久放一次爱心

    public float swimTime = 4f; //巡游的时间
}
