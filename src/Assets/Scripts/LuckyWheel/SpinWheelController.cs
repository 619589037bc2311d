/*
 * Turns the wheel through a per-frame state machine, where SwitchState chooses which update method
 * Update calls. A spin runs Start, accelerating to highSpeed, then Idle for two seconds, then
 * Slow, decelerating at half rate to lowSpeed, then Stop, where the wheel keeps turning until its
 * z angle enters the slice set by SetupResult and then brakes to zero. SetupResult needs to be
 * called before Stop is reached, and onStopCallback fires 0.2 s after the halt and is then
 * cleared. Entering Slow also disables the spinner's spin button.
 */
using UnityEngine;
using DG.Tweening;

public class SpinWheelController : MonoBehaviour
{
	public enum WheelState
	{
		Normal,
		Start,
		Idle,
		Slow,
		Stop,
	}

	[Header("Wheel properties"), SerializeField]
	private float highSpeed;
	[SerializeField]
	private float lowSpeed;
	[SerializeField]
	private float accel;
	[SerializeField]
	public bool isRotating = false;
	[SerializeField]
	private WheelState state;
	[SerializeField]
	private int totalItem;
	[SerializeField]
	private int currentItem = 0;
	[SerializeField]
	private float rotateSpeed = 0;

	private System.Action updateFunction;
	private float time = 0;

	private float minEulerAngles;
	private float maxEulerAngles;

	public System.Action onStopCallback;

	private void Start()
	{
	}

	private void Update()
	{
		if (updateFunction != null)
		{
			updateFunction();
		}
	}

	private void UpdateStartState()
	{
		if (rotateSpeed < highSpeed)
		{
			rotateSpeed += accel * Time.deltaTime;
		}
		else
		{
			SwitchState(WheelState.Idle);
			time = 0;
		}
		transform.Rotate(Vector3.back * rotateSpeed * Time.deltaTime);
	}

	private void UpdateIdleState()
	{
		time += Time.deltaTime;
		if (time > 2)
		{
			SwitchState(WheelState.Slow);
			time = 0;
		}
		transform.Rotate(Vector3.back * rotateSpeed * Time.deltaTime);
	}

	private void UpdateSlowState()
	{
		if (rotateSpeed > lowSpeed)
		{
			rotateSpeed -= accel * 0.5f * Time.deltaTime;
		}
		else
		{
			SwitchState(WheelState.Stop);
			isRotating = false;
			time = 0;
		}
		transform.Rotate(Vector3.back * rotateSpeed * Time.deltaTime);
	}

	private void UpdateStopState()
	{
		transform.Rotate(Vector3.back * rotateSpeed * Time.deltaTime);

		// Braking happens only while the z angle sits inside the target slice; outside it the
		// wheel coasts at its Slow-state speed, possibly for further turns.
		if (transform.rotation.eulerAngles.z > minEulerAngles && transform.rotation.eulerAngles.z < maxEulerAngles && rotateSpeed > 0)
		{
			rotateSpeed -= accel * 0.4f * Time.deltaTime;

			if (rotateSpeed < 0)
			{
				rotateSpeed = 0;
				// If the halt is more than 10 degrees from the slice centre, the wheel is tweened
				// to the centre plus an integer offset from -5 to 4.
				if (System.Math.Abs(transform.rotation.eulerAngles.z - (minEulerAngles + maxEulerAngles) * 0.5f) > 10) transform.DORotate(new Vector3(0, 0, (minEulerAngles + maxEulerAngles) * 0.5f + Random.Range(-5, 5)), 0.2f).SetDelay(0.2f);
				AppManager.Instance.SafeRunAction(() =>
				{
					if (onStopCallback != null)
					{
						onStopCallback();
					}
					onStopCallback = null;
				}, 0.2f);
			}
		}
	}

	public void SetupResult(int result)
	{
		currentItem = result;
		// result is 1-based: with totalItem 8 and result 3, min = 45 * 2 = 90 and max = 135.
		minEulerAngles = 360f / totalItem * (currentItem - 1);
		maxEulerAngles = minEulerAngles + 360f / totalItem;
	}

	public void SpinWheel()
	{
		isRotating = true;
		SwitchState(WheelState.Start);
	}

	public void SwitchState(WheelState newState)
	{
		state = newState;
		switch (state)
		{
			case WheelState.Normal:
				updateFunction = null;
				break;
			case WheelState.Start:
				updateFunction = UpdateStartState;
				break;
			case WheelState.Idle:
				updateFunction = UpdateIdleState;
				break;
			case WheelState.Slow:
				GameController.Instance.spinnerController.btnSpin.interactable = false;
				updateFunction = UpdateSlowState;
				break;
			case WheelState.Stop:
				updateFunction = UpdateStopState;
				break;
		}
	}
}
