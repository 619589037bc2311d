/*
 * Slides a RectTransform between appearPos and disappearPos, along X when useDX is set and along Y
 * otherwise. The tween lasts timeDelay seconds with the chosen ease and calls the optional
 * callback once it completes.
 */
using UnityEngine;
using DG.Tweening;

public class UIMovementController : MonoBehaviour {
	public enum State {
		Appear,
		Disappear
	}
	public RectTransform rectTransform;
	public bool useDX; //chieu dai chieu rong
	public int appearPos;
	public int disappearPos;
	[Space]
	public float timeDelay;
	public Ease appearEase;
	public Ease disappearEase;

	public void Show (System.Action callback = null) {
		// Show activates the object before moving it, but Hide never deactivates it, so a hidden
		// panel stays active at disappearPos.
		gameObject.SetActive (true);
		if (useDX) {
			rectTransform.DOAnchorPosX (appearPos, timeDelay).SetEase (appearEase).OnComplete (() => {
				if (callback != null)
					callback ();
			});
		} else {
			rectTransform.DOAnchorPosY (appearPos, timeDelay).SetEase (appearEase).OnComplete (() => {
				if (callback != null)
					callback ();
			});
		}
	}
	public void Hide (System.Action callback = null) {
		if (useDX) {
			rectTransform.DOAnchorPosX (disappearPos, timeDelay).SetEase (disappearEase).OnComplete (() => {
				if (callback != null)
					callback ();
			});
		} else {
			rectTransform.DOAnchorPosY (disappearPos, timeDelay).SetEase (disappearEase).OnComplete (() => {
				if (callback != null)
					callback ();
			});
		}
	}
}
