/*
 * An empty component with no fields or behaviour of its own.
 */
using DG.Tweening;
using UnityEngine;

public class Rock : MonoBehaviour
{
}
