/*
 * Packs a byte grid into a point-filtered texture, one pixel per cell, and reads it back. Save
 * reuses the texture when its size already matches the grid, fills it and shows it on an optional
 * quad sized to the grid's world extent; Load decodes pixels into a grid the caller owns.
 */
using UnityEngine;

public class FarmData : MonoBehaviour {
  public Texture2D tex;
  public MeshRenderer displayQuad;

  public void HideDisplayQuad() {
    if (displayQuad) {
      displayQuad.gameObject.SetActive(false);
    }
  }

  public void Save(byte[,] grid,int numX,int numY,float totalScaleX,float totalScaleY) { 
    // A texture of the wrong size is destroyed and recreated, so it never keeps a stale size.
    if (tex == null || tex.width != numX || tex.height != numY) {
      if(tex != null) {
        DestroyImmediate(tex);
      }
      tex = new Texture2D(numX, numY);
      tex.filterMode = FilterMode.Point;
      tex.anisoLevel = 0;
      tex.name = "FarmData";
    }

    int pixelIdx = 0;
    var colors = new Color32[numX * numY];
    for(int y = 0; y < numY; y++){
      for(int x = 0; x < numX; x++){
        Color32 color = new Color32(0,0,0,255);
        // Only the low four bits and bit 0x10 are stored, so any other high bits come back as zero
        // from Load; for example 0x13 gives red 90 and green 255.
        byte floor = (byte)(grid[x,y] & 0x0F);
        color.r = (byte)(floor * 30);	// [0,8] to [0,240]
        color.g = (grid[x,y] & 0x10) > 0 ? (byte)255 : (byte)0;	// 0 or 255
        colors[pixelIdx] = color;
        pixelIdx++;
      }
    }
    tex.SetPixels32(colors);
    tex.Apply();

    if (displayQuad) {
      displayQuad.transform.localScale = new Vector3(totalScaleX, totalScaleY, 1);
      // The half-scale offset puts the quad's centre in the middle of the grid's extent, measured
      // from the local origin.
      displayQuad.transform.localPosition = new Vector3(totalScaleX * 0.5f, 0, totalScaleY * 0.5f);
      displayQuad.material.SetTexture("_MainTex", tex);
    }
  }

  public void Load(ref byte[,] grid,int numX,int numY) {
    if (tex != null) {
      int width = tex.width;
      int height = tex.height;
      var colors = tex.GetPixels32();
      // Only the overlap of grid and texture is copied, and cells outside it keep their old
      // values.
      int pixelXNum = Mathf.Min(numX,width);
      int pixelYNum = Mathf.Min(numY,height);
      for(int y = 0; y < pixelYNum; y++) {
        for(int x = 0; x < pixelXNum; x++) {
          // The row stride is the texture width, not numX, because GetPixels32 lays rows out by
          // the texture width.
          int pixelIdx = y*width + x;
          var color = colors[pixelIdx];
          // Decoding reverses Save: red 90 gives 3, and green above zero adds 16, so the result is
          // 19 (0x13).
          byte val = (byte)(color.r / 30);
          val |= (byte)(color.g > 0 ? 16 : 0);
          grid[x,y] = val;
        }
      }
    }
  }
}
