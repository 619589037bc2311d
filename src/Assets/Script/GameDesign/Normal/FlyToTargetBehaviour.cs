/*
 * Tweens this object's world position to target over flyTime seconds with DOTween, then runs
 * onArrive if one was given.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class FlyToTargetBehaviour : MonoBehaviour
{
    public float flyTime = 0.6f;

    public void SetFly(Vector3 target, Action onArrive)
    {
        transform.DOMove(target, flyTime).OnComplete(() =>
        {
            if (onArrive != null)
            {
                onArrive();
            }
        });
    }
}
