/*
 * Loads a level into the scene: registers itself as G.levelMaker, turns text and texture into
 * level data, then applies theme, terrain grid, lumps and setup in that order before telling the
 * level it is done. SetupFarmGrid sizes the farm group from the level size and copies the level
 * grid into it.
 */
using UnityEngine;

public class LevelMaker : MonoBehaviour {

	public FarmGroup farmGroup;

	internal LevelMakerSetuper setuper = new LevelMakerSetuper();
	internal LevelMakerLumps lumps = new LevelMakerLumps();

	void Awake() {
		G.levelMaker = this;
	}

	public void LoadLevel(string txt, Texture2D tex) {
		LevelFileData data = LevelMakerUtility.TextureAndJsonToData(txt, tex);
		LoadLevel(data);
	}
	public void LoadLevel(LevelFileData levelData) {
		int width = levelData.width;
		int height = levelData.height;
		int layerCount = levelData.layerCount;
		byte[,] grid = levelData.grid;

		G.level.SetThemeData(levelData);
		SetupFarmGrid(width, height, layerCount, grid);
		lumps.SetLumps(levelData.lumps);
		lumps.SetupLumpCenter();
		setuper.Setup(this, G.level, levelData);

		G.level.OnLevelLoadDone();
	}

	public void SetupFarmGrid(int width, int height, int layerCount, byte[,] grid) {
		// Rounds up so partial quads are covered: width 10 with 4 grid cells per quad gives 3
		// quads.
		farmGroup.quadNumX = Mathf.CeilToInt((float)width / farmGroup.gridSizePerQuad);
		farmGroup.quadNumY = Mathf.CeilToInt((float)height / farmGroup.gridSizePerQuad);
		farmGroup.layerCount = layerCount;
		farmGroup.Setup();
		farmGroup.ClearGrid();

		// Only the overlap of the two grids is copied; other cells keep what ClearGrid left.
		int maxW = Mathf.Min(farmGroup.globalGrid.GetLength(0), grid.GetLength(0));
		int maxH = Mathf.Min(farmGroup.globalGrid.GetLength(1), grid.GetLength(1));

		for (int i = 0; i < maxW; i++) {
			for (int j = 0; j < maxH; j++) {
				farmGroup.globalGrid[i, j] = grid[i, j];
			}
		}

		farmGroup.Refresh(true);
	}
}
