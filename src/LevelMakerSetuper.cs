/*
 * Places a level's content from its scanned lumps and file data. Setup first hands the data to the
 * level, then collects pos lumps sorted left to right so trap entries can refer to them by index.
 * Next it places the two rescuers, the sufferer, the helicopter, the goal chain, rocks, traps and
 * collectible stars, clearing earlier spawned objects under each parent first. Lumps must already
 * have their world positions from SetupLumpCenter, since every placement reads lump.pos. Goals are
 * cleared at the start and marked done only at the end, after all static goals are set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelMakerSetuper {
    /// <summary>
    /// Positions of pos lumps sorted by x; the posIdx fields of trap data index into this list, so
    /// it must be filled before the trap loop.
    /// </summary>
    List<Vector3> posList = new List<Vector3>();

    public void Setup(LevelMaker levelMaker, Level level, LevelFileData data) {

        var lumps = levelMaker.lumps;

        level.SetData(data);

        // get all poses
        var tempList = new List<Lump>();
        G.goals.Clear();
        lumps.GetLumps(LumpType.pos, tempList);
        posList.Clear();
        foreach (var pos in tempList) {
            posList.Add(pos.pos);
        }
        // Only x is compared; List.Sort is unstable, so lumps with equal x have no fixed order.
        posList.Sort((a, b) => {
            return a.x.CompareTo(b.x);
        });

        // set rescuer
        lumps.GetLumps(LumpType.rescuer, tempList);
        // Both rescuers are set only when exactly two lumps exist; they take the first two in scan
        // order, so rescuer0 is the one whose first pixel has the lower y (then lower x).
        if (tempList.Count != 2) {
            Debug.LogError("rescuer is not two, is :" + tempList.Count);
        } else {
            level.rescuer0.originPos = tempList[0].pos;
            level.rescuer1.originPos = tempList[1].pos;
            level.rescuer0.SetData(data.rescuer);
            level.rescuer1.SetData(data.rescuer);
        }

        // set sufferer
        var lump = lumps.GetLump(LumpType.sufferer);
        if (lump == null) {
            Debug.LogError("can't find sufferer");
        } else {
            level.sufferer.originPos = lump.pos;
            level.sufferer.SetData(data.sufferer);
        }

        // set helicopter
        lump = lumps.GetLump(LumpType.helicopter);
        if (lump == null) {
            Debug.LogError("can't find helicopter");
        } else {
            level.helicopter.transform.position = lump.pos;
            level.helicopter.SetData(data.helicopter);
        }

        // set goals
        lumps.GetLumps(LumpType.goal, tempList);
        // Goal lumps are ordered by green value, highest first, and the sufferer's origin is put
        // ahead of them; e.g. greens 200 and 160 give [sufferer, goal 200, goal 160]. This reads
        // originPos, so a missing sufferer leaves whatever origin it already had.
        tempList.Sort((Lump a, Lump b) => {
            return b.color.g.CompareTo(a.color.g);
        });
        var goals = new List<Vector3>();
        goals.Add(level.sufferer.originPos);
        for (int i = 0; i < tempList.Count; ++i) {
            goals.Add(tempList[i].pos);
        }
        G.goals.SetStaticGoals(goals.ToArray());

        // set stones
        MyTool.DestroyChildren(level.stoneParent);
        lumps.GetLumps(LumpType.rock, tempList);
        // Each stone turns 252 degrees further than the last: 0, 252, 504 (144), 756 (36), and so
        // on.
        var startRotation = 0f;
        for (int i =0; i < tempList.Count; ++i) {
            var stoneObj = UnityEngine.Object.Instantiate<GameObject>(G.prefab.stone);
            stoneObj.transform.SetParent(level.stoneParent, true);
            stoneObj.transform.position = tempList[i].pos;
            stoneObj.transform.localRotation = Quaternion.Euler(0f, startRotation, 0f);
            startRotation += 252f;
        }

        // set traps
        MyTool.DestroyChildren(level.trapParent);
        level.traps.Clear();
        lumps.GetLumps(LumpType.trap, tempList);
        // Traps are matched to data.traps by left-to-right position: the i-th trap lump from the
        // left takes the i-th trap entry.
        tempList.Sort((a, b) => {
            return a.pos.x.CompareTo(b.pos.x);
        });
        {
            int dataTrapsCount = 0;
            if (data.traps != null) {
                dataTrapsCount = data.traps.Length;
            }
            // Pairing stops at the shorter side: extra trap lumps or extra trap entries are
            // ignored, and a null traps array places none.
            var count = Mathf.Min(tempList.Count, dataTrapsCount);
            for (var i = 0; i < count; ++i) {
                var trapLump = tempList[i];
                var trap = data.traps[i];
                // World position is the lump's position plus the entry's offset; the four posIdx
                // slots are then looked up in posList.
                trap.pos = trapLump.pos + trap.offsetPos;

                AssignTrapDataPos(trap);

                // Type names are compared without case; a name that matches none of these checks
                // spawns nothing for that pair.
                if (trap.type.Equals("vulcano", StringComparison.OrdinalIgnoreCase)) {
                    var vulcano = MonoBehaviour.Instantiate<Vulcano>(G.prefab.vulcano);
                    vulcano.transform.SetParent(level.trapParent, true);
                    vulcano.SetData(trap);
                    level.traps.Add(vulcano);
                }
                if (trap.type.Equals("steam", StringComparison.OrdinalIgnoreCase)) {
                    var steam = MonoBehaviour.Instantiate<SteamArea>(G.prefab.steam);
                    steam.transform.SetParent(level.trapParent, true);
                    steam.SetData(trap);
                    level.traps.Add(steam);
                }
                if (trap.type.Equals("tornado", StringComparison.OrdinalIgnoreCase)) {
                    var tornado = MonoBehaviour.Instantiate<Tornado>(G.prefab.tornado);
                    tornado.transform.SetParent(level.trapParent, true);
                    tornado.SetData(trap);
                    level.traps.Add(tornado);
                }
                if (trap.type.Equals("beast", StringComparison.OrdinalIgnoreCase)) {
                    var beast = MonoBehaviour.Instantiate<Beast>(G.prefab.beast);
                    beast.transform.SetParent(level.trapParent, true);
                    beast.SetData(trap);
                    level.traps.Add(beast);
                }
                if (trap.type.Equals("hunter", StringComparison.OrdinalIgnoreCase)) {
                    var hunter = MonoBehaviour.Instantiate<Hunter>(G.prefab.hunter);
                    hunter.transform.SetParent(level.trapParent, true);
                    hunter.SetData(trap);
                    level.traps.Add(hunter);
                }
                if (trap.type.Equals("meat", StringComparison.OrdinalIgnoreCase)) {
                    var meat = MonoBehaviour.Instantiate<Meat>(G.prefab.meat);
                    meat.transform.SetParent(level.trapParent, true);
                    // Meat gets no SetData; it sits on the lump's position without the entry's
                    // offset.
                    meat.transform.position = trapLump.pos;
                    level.traps.Add(meat);
                }
                if (trap.type.Equals("shark", StringComparison.OrdinalIgnoreCase)) {
                    var shark = MonoBehaviour.Instantiate<Shark>(G.prefab.shark);
                    shark.transform.SetParent(level.trapParent, true);
                    shark.SetData(trap);
                    level.traps.Add(shark);
                }
                if (trap.type.Equals("fruit", StringComparison.OrdinalIgnoreCase)) {
                    var fruit = MonoBehaviour.Instantiate<Fruit>(G.prefab.fruit);
                    fruit.transform.SetParent(level.trapParent, true);
                    fruit.SetData(trap);
                    level.traps.Add(fruit);
                }
                if (trap.type.Equals("monkey", StringComparison.OrdinalIgnoreCase)) {
                    var monkey = MonoBehaviour.Instantiate<Monkey>(G.prefab.monkey);
                    monkey.transform.SetParent(level.trapParent, true);
                    monkey.SetData(trap);
                    level.traps.Add(monkey);
                }
                if (trap.type.Equals("tako", StringComparison.OrdinalIgnoreCase)) {
                    var tako = MonoBehaviour.Instantiate<Tako>(G.prefab.tako);
                    tako.transform.SetParent(level.trapParent, true);
                    tako.SetData(trap);
                    level.traps.Add(tako);
                }
                if (trap.type.Equals("cave", StringComparison.OrdinalIgnoreCase)) {
                    var cave = MonoBehaviour.Instantiate<Cave>(G.prefab.cave);
                    cave.transform.SetParent(level.trapParent, true);
                    cave.SetData(trap);
                    level.traps.Add(cave);
                }
                if (trap.type.Equals("raft", StringComparison.OrdinalIgnoreCase)) {
                    var raft = MonoBehaviour.Instantiate<Raft>(G.prefab.raft);
                    raft.transform.SetParent(level.trapParent, true);
                    raft.SetData(trap);
                    level.traps.Add(raft);
                }
                if (trap.type.Equals("mermaid", StringComparison.OrdinalIgnoreCase)) {
                    var mermaid = MonoBehaviour.Instantiate<Mermaid>(G.prefab.mermaid);
                    mermaid.transform.SetParent(level.trapParent, true);
                    mermaid.SetData(trap);
                    level.traps.Add(mermaid);
                }
                if (trap.type.Equals("bomb", StringComparison.OrdinalIgnoreCase)) {
                    var bomb = MonoBehaviour.Instantiate<Bomb>(G.prefab.bomb);
                    bomb.transform.SetParent(level.trapParent, true);
                    bomb.SetData(trap);
                    level.traps.Add(bomb);
                }
                if (trap.type.Equals("swirl", StringComparison.OrdinalIgnoreCase)) {
                    var swirl = MonoBehaviour.Instantiate<Swirl>(G.prefab.swirl);
                    swirl.transform.SetParent(level.trapParent, true);
                    swirl.SetData(trap);
                    level.traps.Add(swirl);
                }
            }
        }
        // Diamonds and coins share starParent, which is cleared once here before both are spawned.
        MyTool.DestroyChildren(G.stars.starParent);
        lumps.GetLumps(LumpType.diamond, tempList);
        for (int i = 0; i < tempList.Count; i ++) {
            var star = Star.Instantiate(G.prefab.star);
            star.SetType(Star.Type.diamond);
            star.transform.SetParent(G.stars.starParent, true);
            star.transform.position = tempList[i].pos;
        }
        lumps.GetLumps(LumpType.coin, tempList);
        for (int i = 0; i < tempList.Count; i ++) {
            var star = Star.Instantiate(G.prefab.star);
            star.SetType(Star.Type.coin);
            star.transform.SetParent(G.stars.starParent, true);
            star.transform.position = tempList[i].pos;
        }
        // Called last so the goal system sees the full static goal list set above.
        G.goals.AddGoalDone();
    }

    void AssignTrapDataPos(TrapData data) {
        data.pos0 = GetPos(data.posIdx0);
        data.pos1 = GetPos(data.posIdx1);
        data.pos2 = GetPos(data.posIdx2);
        data.pos3 = GetPos(data.posIdx3);
    }

    /// <summary>
    /// Out-of-range indices give Vector3.zero: negative ones such as -1 silently, too-large ones
    /// with an error, e.g. posIdx 3 when there are three pos lumps.
    /// </summary>
    Vector3 GetPos(int posIdx) {
        if (posIdx >= 0 && posIdx < posList.Count) {
            return posList[posIdx];
        } else {
            if (posIdx >= posList.Count) {
                Debug.LogError("can't find posIdx:" + posIdx);
                return Vector3.zero;
            } else {
                return Vector3.zero; 
            }
        }
    }
}
