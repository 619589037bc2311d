/*
 * When any 2D collider enters this trigger the pointer tilts to 30 degrees; on exit it eases back
 * to 0 and plays the spin tick sound.
 */
using UnityEngine;
using DG.Tweening;

public class SpinArrowController : MonoBehaviour
{
    public RectTransform rectTransformArrow;

    private void OnTriggerEnter2D(Collider2D other)
    {
        rectTransformArrow.DORotate(new Vector3(0, 0, 30), 0.25f);
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        rectTransformArrow.DORotate(new Vector3(0, 0, 0), 0.15f).SetDelay(0.05f);
        SoundManager.Instance.PlaySound(SoundType.Spin);
    }
}
