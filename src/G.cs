/*
 * Persistent singleton that starts the game: the first instance survives scene loads, exposes its
 * inspector assets and shared managers through static fields, and loads the UI scene additively,
 * while later copies destroy themselves. Its Start coroutine opens build scene 2 when launched
 * from scene 0 and, one frame later, refreshes the currency display and enters the saved level.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;

public class G : MonoBehaviour {

	public static G instance;

	public const int CURR_MAX_LEVEL_IDX = 160;// 当前发布的版本最大数量
	public static int currMaxLevelIdx = 160;

	public const int skipedLevelCount = 3;

	const string UISceneName = "UIScene";
	public static Level level;
	public static RescuerTeam team;
	public static GoalModule goals;
	public static NavModule nav;
	public static StarModule stars;
	public static PaintModule paint;
	public static RehearsalModule rehearsal;
	public static ScreenCapture screenCapture;

	public static UIManager ui;
	public static ShowPiece showPiece;
	public static LevelMaker levelMaker;
	public static LevelManager levelManager;
	public static Record record;
	public static PrefabData prefab;
	public static LevelData levelData;

	public PrefabData _prefabData;
	public LevelData _levelData;

	public static bool useDiskLevelData = false;
	public static bool canShowUISelect = false;
	void Awake() {

		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
			Application.targetFrameRate = 60; // 游戏 帧率
			prefab = _prefabData;
			levelData = _levelData;
			// Created in Awake, ahead of this object's Start, which uses levelManager.
			record = new Record();
			record.Start();

			levelManager = new LevelManager();
			levelManager.Scan();

			LoadUIScene();
		} else {
			Destroy(gameObject);
		}
	}

	IEnumerator Start() {
		bool isMobile = Application.isMobilePlatform; // 能否判断手机平台，模拟器内无效
		// Launching from build scene 0 loads scene 2 in single mode and waits until it finishes.
		if (SceneManager.GetActiveScene() == SceneManager.GetSceneByBuildIndex(0)) {
			yield return SceneManager.LoadSceneAsync(2);
		}
		// Waits one more frame; G.ui must be assigned by then, as it is used without a check.
		yield return null;

		ui.RefreshDiamondsAndCoins();
		levelManager.GotoSavedLevel();
	}

	void LoadUIScene() {
		bool hasLoaded = false;
		// Checks every loaded scene by name so the UI scene is not loaded twice.
		for (int i = 0; i < SceneManager.sceneCount; i++) {
			if (SceneManager.GetSceneAt(i).name == UISceneName) {
				hasLoaded = true;
			}
		}
		if (ui == null && !hasLoaded) {
			SceneManager.LoadScene(UISceneName, LoadSceneMode.Additive);
		}
	}
}
