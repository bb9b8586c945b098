/*
 * Asset listing level text files; Refresh fills each entry's name and level index from its file
 * name, skipping empty entries.
 */
using UnityEngine;
using System;
[CreateAssetMenu(menuName = "MyData/LevelData")]
public class LevelData : ScriptableObject {
	public LevelDataItem[] datas;

	public void Refresh() {
		if (datas == null) { return; }
		for (int i = 0; i < datas.Length; i++) {
			LevelDataItem item = datas[i];
			if (item == null || item.txt == null) { continue; }
			string name = item.txt.name;
			item.name = name;
			// Parses the characters after the fifth, e.g. "Level12" gives 12; a shorter name or a
			// non-numeric suffix throws.
			item.levelIdx = int.Parse(name.Substring(5));
		}
	}
}

[Serializable]
public class LevelDataItem {
	[HideInInspector] public string name;
	[HideInInspector] public int levelIdx;
	public TextAsset txt;
}
