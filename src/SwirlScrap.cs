/*
 * Gives Swirl direct access to a spawned scrap's Rigidbody.
 */
using UnityEngine;

public class SwirlScrap : MonoBehaviour
{
    public Rigidbody rigid;
}
