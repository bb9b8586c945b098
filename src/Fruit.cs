/*
 * A level item placed from trap data and hidden by deactivating it.
 */
using UnityEngine;

public class Fruit : MonoBehaviour {
    public void SetData(TrapData data) {
        transform.position = data.pos;
    }

    public void Hide() {
        gameObject.SetActive(false);
    }
}
