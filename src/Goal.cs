/*
 * A path-finding goal whose GameObject name is rebuilt as goalName:index whenever either part is
 * set. Its priority is what caves compare.
 */
using UnityEngine;

public class Goal : MonoBehaviour {
    private string _goalName;
    public int _index;

    public float priority { get; set; }
    public Vector3 pos => transform.position;

    public string goalName {
        get { return _goalName; }
        set {
            _goalName = value;
            name = _goalName + ":" + _index;
        }
    }
    public int index {
        get { return _index; }
        set {
            _index = value;
            name = _goalName + ":" + _index;
        }
    }
}
