/*
 * On start, builds a sample level with a helicopter entity and two traps and logs it as indented
 * JSON, showing the serialized layout.
 */
using UnityEngine;

public class DataTest : MonoBehaviour {
	// Use this for initialization
	void Start () {
        var level = new LevelFileData();
        level.cameraFollow = 0;

        level.helicopter = new EntityData()
        {
            rotation = 0,
        };

        level.traps = new TrapData[2];
        level.traps[0] = new TrapData()
        {
            type = "vulcano"
        };
        level.traps[1] = new TrapData()
        {
            type = "steam"
        };
        // JsonUtility does not write the multidimensional grid.
        Debug.Log(JsonUtility.ToJson(level,true));
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
