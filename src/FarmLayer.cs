/*
 * One depth level of the farm, drawn as a grid of FarmQuad children whose size comes from its
 * FarmGroup. Setup stores the group, picks materials by farmIdx and theme, then builds or reuses
 * the quads. Refresh rebuilds only the quads flagged through SetQuadNeedRefresh unless it is
 * forced, and Update runs it whenever needRefresh is set, as painting does.
 */
using UnityEngine;

public class FarmLayer : MonoBehaviour {

  public FarmGroup group;

  internal FarmQuad[,] quads;

  public Material quadMat;
  public Material quadMat_gpu;

  internal bool needRefresh;
  public int farmIdx;

  /// <summary>
  /// This clears the grid shared by all layers, but only this layer's quads are rebuilt here.
  /// </summary>
  public void ClearGrid() {
    group.ClearGrid();

    var temp = quads;
    int xmax = temp.GetUpperBound(0);
    int ymax = temp.GetUpperBound(1);
    for(int x = temp.GetLowerBound(0); x <= xmax; x++) {
      for(int y = temp.GetLowerBound(1); y <= ymax; y++) {
        temp[x,y].Refresh();
      }
    }
  }

  private void Update() {
    if (needRefresh) {
      Refresh();
    }
  }

  public void Refresh(bool force = false) {
    // SetupQuads runs first so the quads array matches the group's current counts before it is
    // indexed; it also re-runs each quad's Setup.
    SetupQuads();

    var temp = quads;
    int xmax = temp.GetUpperBound(0);
    int ymax = temp.GetUpperBound(1);
    for(int x = temp.GetLowerBound(0); x <= xmax; x++) {
      for (int y = temp.GetLowerBound(1); y <= ymax; y++) {
        var quad = temp[x,y];
        if (quad.needRefresh || force) {
          quad.Refresh();
          quad.needRefresh = false;
        }
      }
    }

    needRefresh = false;
  }

  public void SetQuadNeedRefresh(int x,int y) {
    // Out-of-range indices are ignored, which lets callers pass -1 to mean no neighbouring quad.
    if (x >= 0 && x < quads.GetLength(0) && y >= 0 && y < quads.GetLength(1)) {
      quads[x,y].needRefresh = true;
    }
  }

  public void Setup(FarmGroup group) {
    this.group = group;

    // The material index is 8 - farmIdx, so farmIdx 8 gives 0 and 7 gives 1; theme 0 uses the
    // regular materials, except farmIdx 7, which uses the winter one.
    if(G.level.theme == 0) {
      if (farmIdx == 7) {
        quadMat = G.prefab.earthMats_winter[8 - farmIdx];
        quadMat_gpu = G.prefab.earthMats_winter_gpu[8 - farmIdx];
      } else {
        quadMat = G.prefab.earthMats[8 - farmIdx];
        quadMat_gpu = G.prefab.earthMats_gpu[8 - farmIdx];
      }
    } else {
      quadMat = G.prefab.earthMats_winter[8 - farmIdx];
      quadMat_gpu = G.prefab.earthMats_winter_gpu[8 - farmIdx];
    }

    SetupQuads();
  }

  private void SetupQuads() {
    int quadNumX = group.quadNumX;
    int quadNumY = group.quadNumY;
    float quadScale = group.quadScale;

    if(quads == null || quads.GetLength(0) != quadNumX || quads.GetLength(1) != quadNumY) {
      quads = new FarmQuad[quadNumX,quadNumY];

      // Existing children are reused, row by row in child order, only when their count matches
      // exactly; otherwise every child is destroyed and the quads are created again.
      var exitQuads = GetComponentsInChildren<FarmQuad>();
      if (exitQuads.Length == quadNumX * quadNumY) {
        int idx = 0;
        for(int y = 0; y < quadNumY; y++) {
          for(int x = 0; x < quadNumX; x++) {
            quads[x,y] = exitQuads[idx];
            idx++;
          }
        }
      } else {
        //如果不对就全部重新创建
        for (int i = transform.childCount - 1; i >= 0; i--) {
          DestroyImmediate(transform.GetChild(i).gameObject);
        }
        int id = 0;
        for(int y = 0; y < quadNumY; y++) {
          for(int x = 0; x < quadNumX; x++) {
            GameObject quadGo = new GameObject("Quad" + id);
            FarmQuad quad = quadGo.AddComponent<FarmQuad>();
            quads[x,y] = quad;
            quadGo.transform.SetParent(transform);
            id++;
          }
        }
      }
    }

    //位置调整
    for(int y = 0; y < quadNumY; y++) {
      for(int x = 0; x < quadNumX; x++) {
        var quad = quads[x,y];
        quad.x = x;
        quad.y = y;
        // Quad (x, y) sits at x*quadScale on X and y*quadScale on Z.
        quad.transform.localPosition = new Vector3(x*quadScale,0,y*quadScale);
        quad.Setup(this);
      }
    }
  }

}
