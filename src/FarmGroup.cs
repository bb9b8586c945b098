/*
 * Owns the shared byte grid that every FarmLayer edits, and keeps up to five stacked layer objects
 * under this transform. Setup resizes or clears the grid, then activates the first layerCount
 * layers and sets each one up. Refresh asks each active layer to rebuild its quads. Ticking
 * refresh in the editor runs Setup and a forced Refresh once.
 */
using UnityEngine;


[ExecuteInEditMode]
public class FarmGroup : MonoBehaviour {
  public const int maxLayerCount = 5;

  public FarmLayer[] originLayers;

  public int quadNumX;
  public int quadNumY;
  public int gridSizePerQuad = 6;
  public float quadScale = 0.8f;	// 1个quad多大

  public bool refresh;
  public bool debug;

  public int layerCount;
  public byte[,] globalGrid;
  
  internal FarmLayer[] layers;

  /// <summary>
  /// There is one more grid point than cells, so neighbouring quads share their edge points; for
  /// example 3 quads of 6 give 19 points.
  /// </summary>
  public int globalGridSizeX {
    get {
      return quadNumX * (gridSizePerQuad) + 1;
    }
  }
  public int globalGridSizeY {
    get {
      return quadNumY * (gridSizePerQuad) + 1;
    }
  }

  private void Awake() {
  }

  private void Update() {
    if (refresh) {
      refresh = false;
      Setup();
      Refresh(true);
    }
  }

  public void Setup() {
    SetupGrid();
    SetupLayer();
  }

  public void Refresh(bool force = false) {
    if (layers == null) {
      return;
    }

    foreach (var layer in layers) {
      if (layer == null) {
        continue;
      }

      if (layer.isActiveAndEnabled) {
        layer.Refresh(force);
      }
    }
  }

  private void SetupGrid() {
    //init grid
    if (globalGrid == null || globalGrid.GetLength(0) != globalGridSizeX || globalGrid.GetLength(1) != globalGridSizeY) {
      var saveGrid = globalGrid;
      globalGrid = new byte[globalGridSizeX,globalGridSizeY];
      if(saveGrid != null) {
        int legnthX = Mathf.Min(saveGrid.GetLength(0),globalGrid.GetLength(0));
        int legnthY = Mathf.Min(saveGrid.GetLength(1),globalGrid.GetLength(1));
        for(int y = 0; y < legnthY; y++) {
          for(int x = 0; x < legnthX; x++) {
            globalGrid[x,y] = saveGrid[x,y];
          }
        }
      }
    } else {
      ClearGrid();
    }
  }

  /// <summary>
  /// Builds maxLayerCount children stacked 0.5 apart going down; slot i gets farmIdx 8 - i, so slot
  /// 0 is farmIdx 8 at y 0.
  /// </summary>
  private void SetupOriginLayer() {
    if(originLayers == null) {
      MyTool.DestroyChildren(transform);

      originLayers = new FarmLayer[maxLayerCount];
      for (int layerIdx = 0; layerIdx < maxLayerCount; layerIdx++) {
        GameObject farmLayerGo = new GameObject("FarmLayer" + (8 - layerIdx));
        farmLayerGo.transform.SetParent(transform,true);
        farmLayerGo.transform.localPosition = new Vector3(0,-0.5f*(layerIdx),0);

        FarmLayer farmLayer = farmLayerGo.AddComponent<FarmLayer>();

        farmLayer.farmIdx = 8 - layerIdx;
        farmLayer.quadMat = G.prefab.earthMats_winter[layerIdx];

        originLayers[layerIdx] = farmLayer;
      }
    }
  }

  private void SetupLayer() {
    // Precondition: originLayers is already filled, and layerCount chooses how many of its leading
    // slots are used.
    if (layers == null || layers.Length != layerCount) {
      layers = new FarmLayer[layerCount];
    }

    for (int i = 0; i < originLayers.Length; i++) {
      if (i < layerCount) {
        originLayers[i].gameObject.SetActive(true);
        layers[i] = originLayers[i];
      } else {
        originLayers[i].gameObject.SetActive(false);
      }
    }

    foreach (var layer in layers) {
      if (layer.isActiveAndEnabled) {
        layer.Setup(this);
      }
    }
  }

  public void ClearGrid() {
    // The bounds come from the computed sizes, so globalGrid must already match them, as SetupGrid
    // ensures.
    for (int y = 0; y < globalGridSizeY; y++ ) {
      for(int x = 0; x < globalGridSizeX; x++) {
        globalGrid[x,y] = 0; 
      }
    }
  }


  /// <summary>
  /// Draws the quad boundaries on the XZ plane, spaced quadScale apart, with one more line than
  /// quads in each direction.
  /// </summary>
  private void OnDrawGizmos() {
    if (debug) {
      Gizmos.color = Color.gray;
      for (int i = 0; i < quadNumY + 1; i++) {
        var posZ = quadScale * i;
        Vector3 start = new Vector3(0,0,posZ);
        Vector3 end = new Vector3(quadScale * quadNumX ,0,posZ);
        Gizmos.DrawLine(start,end);
      }
      for (int i = 0; i < quadNumX + 1; i++) {
        var posX = quadScale * i;
        Vector3 start = new Vector3(posX,0,0);
        Vector3 end = new Vector3(posX,0, quadScale * quadNumY);
        Gizmos.DrawLine(start,end);
      }
    }
  }
}
