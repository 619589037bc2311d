/*
 * Plays a heart Spine sequence. After 0.3 s the appear animation runs; when it ends, the fly
 * animation loops while the object flies to targetPosition. On arrival it plays a sound and the
 * explode animation and rotates back to zero. The object is deactivated 2 s after the appear
 * animation starts, whether or not the sequence has finished.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeartEffectBehaviour : MonoBehaviour
{
    public SpineAnimHelper spine;
    public FlyToTargetBehaviour flyScript;
    public Vector3 targetPosition;

    private const string APPEAR_ANIM = "heart_fusion";
    private const string FLY_ANIM = "heart_fly";
    private const string DISAPPEAR_ANIM = "heart_explode";

    public void StarHeartProgress()
    {
        StartCoroutine(HeartProgress());
    }

    private IEnumerator HeartProgress()
    {
        yield return new WaitForSeconds(0.3f);
        spine.SetAnim(APPEAR_ANIM, false);
        // The callback is set right after the non-looping appear animation starts, and it moves
        // the sequence on when that animation ends.
        spine.endCallback = () =>
        {
            spine.SetAnim(FLY_ANIM, true);
            flyScript.SetFly(targetPosition, () =>
            {
                Singleton<SoundManager>.Instance.PlaySound(SoundType.Heart);
                spine.SetAnim(DISAPPEAR_ANIM, false);
                transform.DORotate(Vector3.zero, 0.3f);
            });
        };
        yield return new WaitForSeconds(2f);
        gameObject.SetActive(false);
    }
}
