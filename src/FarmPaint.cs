/*
 * Turns pointer drags into edits of the shared grid, only for the layer with farmIdx 8, and marks
 * the affected quads for rebuild. Update reads the first touch or the left mouse button each frame
 * and sends it to the begin, move and end handlers. A move projects the pointer onto the y = 0
 * plane and stamps circles along the segment from the last point. Paint raises or lowers the cells
 * inside a radius and flags the quads that share them, plus the lower layer's quads when erasing.
 */
using UnityEngine;


[RequireComponent(typeof(FarmLayer))]
public class FarmPaint : MonoBehaviour {
  public FarmLayer farm;

  private Camera cam;

  public float fingerSize = 0.8f;

  public EarthFX paintFX;

  private Vector3 lastMousePos;
  private Vector3 mousePos;

  private bool isDrawing;
  private int lastFingerID = int.MinValue;
  private bool lastHasPaint;

  private void Awake() {
    farm = GetComponent<FarmLayer>();
    cam = Camera.main;
    paintFX = Instantiate(G.prefab.earthFX) as EarthFX;
  }
  


  public FarmLayer GetLowerLayer() {
    // This assumes slot i holds farmIdx 8 - i, as SetupOriginLayer builds them, so farmIdx 8 gives
    // index 1.
    int lowerIdx = (8 - farm.farmIdx) + 1;
    var layers = farm.group.layers;
    if (layers == null) {
      return null;
    }
    if (lowerIdx < layers.Length) {
      return layers[lowerIdx];
    }
    return null;
  }

  private Vector3 GetMousePos(Vector3 screenPos){
    var ray = cam.ScreenPointToRay(screenPos);
    var plane = new Plane(Vector3.up,0);
    float rayDistance;
    plane.Raycast(ray,out rayDistance); 
    return ray.GetPoint(rayDistance);
  }

  private void Update() {
    if (G.level.delayStart) {
      return;
    }

    if (farm.farmIdx != 8) {
      return;
    }

    bool hasPaint = false;
    // This is read before the handlers move lastMousePos, so the effect sits at the previous
    // frame's point.
    var particlePos = lastMousePos;

    if (Application.isMobilePlatform) {
      //Touch
      if (Input.touchCount > 0) {
        var touch = Input.GetTouch(0);
        //如果是新添加的手指
        if (lastFingerID != touch.fingerId) {
          OnDrawBegin(touch.position);
        } else if (touch.phase == TouchPhase.Ended) {
          OnDrawEnd();
        } else if (touch.phase == TouchPhase.Moved) {
          OnDrawMove(touch.position,ref hasPaint);
        }
        lastFingerID = touch.fingerId;
      } else {
        // Resetting this means the next touch counts as new even if it reuses the same id.
        lastFingerID = int.MinValue;
      }
    } else {
      //Mouse
      if (Input.GetMouseButtonDown(0)) {
        OnDrawBegin(Input.mousePosition);
      } else if (Input.GetMouseButtonUp(0)) {
        OnDrawEnd();
      } else if (Input.GetMouseButton(0)) {
        OnDrawMove(Input.mousePosition,ref hasPaint);
      }
    }

    if (hasPaint) {
      if (paintFX) {
        paintFX.transform.position = particlePos;
        paintFX.rateOverTime = 20;
      }
      G.paint.OnPaintStart();
    } else {
      if (paintFX) {
        paintFX.rateOverTime = 0;
      }
    }
  }

  private void OnDrawBegin(Vector3 screenPos) {
    mousePos = lastMousePos = GetMousePos(screenPos);
    // The position is recorded even over the UI, but only a press off the UI starts drawing.
    if (!G.ui.IsOverUI()) {
      isDrawing = true;
    }
  }

  private void OnDrawEnd() {
    G.paint.OnPaintEnd();
    isDrawing = false;
  }

  private void OnDrawMove(Vector3 screenPos,ref bool hasPaint) {
    mousePos = GetMousePos(screenPos);
    if(isDrawing && G.level.state == LevelState.rescue) {
        var delta = Vector3.Distance(lastMousePos, mousePos);
        // Stamps are at most 0.6 apart; for example a delta of 1.5 gives floor(2.5)+1 = 3 stamps
        // at t = 1/3, 2/3 and 1, and the start point is not stamped again.
        var pointCount = Mathf.FloorToInt(delta / 0.6f) + 1;

        for (int i = 0 ; i < pointCount; i++) {
          var pos = Vector3.Lerp(lastMousePos, mousePos, (float)(i+1)/pointCount);
          hasPaint |= Paint(pos,fingerSize,false,true);
        }

        if (!G.nav.hasFollowFingerFindGoal) {
          G.nav.pathDrawer.AddPoint(mousePos);
        }
    }
    // This updates even when not drawing, so the next segment starts from the current pointer.
    lastMousePos = mousePos;

    //写入mousePos2D
    if (hasPaint) {
      // The screen position is normalised to the 0..1 range on each axis.
      G.paint.OnPaintUpdate(new Vector2(screenPos.x / Screen.width,screenPos.y / Screen.height),mousePos);
    }
  }

  /// <summary>
  /// Tests every grid point against the circle on each call and returns whether any cell changed; a
  /// plain paint raises lower cells, needBase raises only cells one level below, and erase lowers
  /// cells at or above this level.
  /// </summary>
  public bool Paint(Vector3 mousePos,float radius,bool erase = false,bool needBase = false) {
    float radius2 = radius * radius;
    bool hasPaint = false;

    FarmGroup group = farm.group;
    if (group == null) {
      return hasPaint;
    }

    if (group.globalGrid == null) {
      return hasPaint;
    }

    byte farmIdx = (byte)farm.farmIdx;

    int gridXNum = group.globalGridSizeX;
    int gridYNum = group.globalGridSizeY;
    int numX = group.quadNumX;
    int numY = group.quadNumY;
    float scale = group.quadScale;


    var globalGrid = group.globalGrid;

    int gridSizePerQuad = group.gridSizePerQuad;

    for (int y = 0; y < gridYNum; y ++) {
      for(int x = 0; x < gridXNum; x ++) {

        // Maps a grid point to world space across the full grid width, where FarmQuad puts it,
        // e.g. point 6 of 19 in 3 quads of 0.8 lands at 0.8.
        Vector3 pos = new Vector3(x,0,y);
        pos.x = pos.x / (gridXNum-1) * numX * scale;
        pos.z = pos.z / (gridYNum-1) * numY * scale;

        if((mousePos - pos).sqrMagnitude < radius2) {
          bool needRefresh = false;
          // The low nibble is the level and the high nibble is kept on every write.
          byte grid = (byte)(globalGrid[x,y] & 0x0F);
          byte mask = (byte)(globalGrid[x,y] & 0xF0);
          if (!erase) {
            if (needBase) {
              // With farmIdx 8, only cells at level 7 that have no high bits become 8.
              if(grid == farmIdx-1 && mask == 0) {
                globalGrid[x,y] = (byte)(mask | farmIdx);
                needRefresh = true;
              }
            } else if(grid < farmIdx) {
              globalGrid[x,y] = (byte)( mask | farmIdx);
              needRefresh = true;
            }
          } else {
            // Erasing sets cells at or above this level to farmIdx - 1, so 8 becomes 7.
            if (grid >= farmIdx) {
              globalGrid[x,y] = (byte)(mask | (byte)(farmIdx - 1));
              needRefresh = true;
            }
          }
          

          if (needRefresh) {
            //需要改变几个quad
            int xq;
            int yq;
            int maxXQ = -1;
            int maxYQ = -1;
            // A point on a quad boundary belongs to two quads; with a quad size of 6, x = 6 gives
            // xq 0 and maxXQ 1, while x = 0 gives -1 and 0. The -1, like maxXQ left at -1 off a
            // boundary, is ignored.
            if(x%gridSizePerQuad == 0) {
              xq = Mathf.FloorToInt((x-1)/(float)gridSizePerQuad);
              maxXQ = Mathf.FloorToInt((x+1)/(float)gridSizePerQuad);
            } else {
              xq = Mathf.FloorToInt(x/(float)gridSizePerQuad);
            }
            if(y%gridSizePerQuad == 0) {
              yq = Mathf.FloorToInt((y-1)/(float)gridSizePerQuad);
              maxYQ = Mathf.FloorToInt((y+1)/(float)gridSizePerQuad);
            } else {
              yq = Mathf.FloorToInt(y/(float)gridSizePerQuad);
            }
            farm.SetQuadNeedRefresh(xq,yq);
            farm.SetQuadNeedRefresh(maxXQ,yq);
            farm.SetQuadNeedRefresh(xq,maxYQ);
            farm.SetQuadNeedRefresh(maxXQ,maxYQ);

            //下层
            if (erase) {
              var lower = GetLowerLayer();
              if (lower != null) {
                lower.SetQuadNeedRefresh(xq,yq);
                lower.SetQuadNeedRefresh(maxXQ,yq);
                lower.SetQuadNeedRefresh(xq,maxYQ);
                lower.SetQuadNeedRefresh(maxXQ,maxYQ);
              }
            }

            hasPaint = true;
          }
        }
      }
    }

    if (hasPaint) {
      // The layer's Update then rebuilds the flagged quads.
      farm.needRefresh = true;
    }
    return hasPaint;
  }

}
