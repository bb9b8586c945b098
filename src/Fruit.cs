using UnityEngine;

public class Fruit : MonoBehaviour {
    public void SetJata(TrapJata jata) {
        transform.position = jata.pos;
    }

    public void Hide() {
        gameObject.SetActive(false);
    }
}
