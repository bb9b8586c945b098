/*
 * Runs after animation each frame, easing the object's local rotation and position back toward
 * identity and the origin.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 修复动画会设置动画初始值的问题
/// </summary>
public class AnimRotateFix : MonoBehaviour
{
    private void LateUpdate()
    {
        // At 60 fps t is about 1/60, so each frame closes roughly that fraction of the remaining
        // gap.
        transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.identity, 1 * Time.deltaTime);
        transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.zero, 1 * Time.deltaTime);
    }
}
