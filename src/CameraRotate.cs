using UnityEngine;

/// <summary>
/// Orbit camera around a target: a one-finger drag turns it (xSpeed, ySpeed), it drifts on its own
/// while untouched (rotateXSpeed, rotateYSpeed), the pitch eases back to idealYAngle when asked,
/// a pinch zooms when AllowZoom is set, and blockRotation holds it at the angle SetAngle gave.
/// The last one created is Instance (the "Auto Rotate" camera of the photo mode).
/// </summary>
public class CameraRotate : CameraBase
{
	public static CameraRotate Instance;

	public Transform target;
	public float distance = 10f;
	public float minDistance = 4f;
	public float maxDistance = 20f;
	public float xSpeed = 45f;
	public float ySpeed = 45f;
	public float rotateXSpeed = 0.2f;
	public float rotateYSpeed = 0f;
	public float idealYAngle = 10f;
	public bool useIdealYAngle = false;
	public float yMinLimit = -5f;
	public float yMaxLimit = 80f;
	public float fovDamping = 5f;
	public bool blockRotation = false;
	public bool AllowZoom = true;
	public Vector3 LookAtOffset = Vector3.zero;

	float x;
	float y;
	float resetX;
	float resetY;

	void Awake()
	{
		Instance = this;
		x = resetX = transform.eulerAngles.y;
		y = resetY = transform.eulerAngles.x;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void SetAngle(float x, float y)
	{
		this.x = resetX = x;
		this.y = resetY = y;
		Place();
	}

	/// <summary>
	/// Back to the angle SetAngle gave (or the starting one) and the default field of view, at once.
	/// </summary>
	public void Reset()
	{
		x = resetX;
		y = resetY;
		if (camera != null)
		{
			camera.fieldOfView = defaultFov;
		}
		Place();
	}

	void LateUpdate()
	{
		if (!blockRotation)
		{
			if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved)
			{
				Vector2 delta = Input.GetTouch(0).deltaPosition;
				x += delta.x * xSpeed * 0.02f;
				y -= delta.y * ySpeed * 0.02f;
			}
			else if (Input.touchCount == 0)
			{
				x += rotateXSpeed * xSpeed * Time.deltaTime;
				y += rotateYSpeed * ySpeed * Time.deltaTime;
				if (useIdealYAngle)
				{
					y = Mathf.Lerp(y, idealYAngle, Time.deltaTime);
				}
			}
			if (AllowZoom && Input.touchCount == 2)
			{
				Touch a = Input.GetTouch(0);
				Touch b = Input.GetTouch(1);
				float before = ((a.position - a.deltaPosition) - (b.position - b.deltaPosition)).magnitude;
				float now = (a.position - b.position).magnitude;
				distance = Mathf.Clamp(distance - (now - before) * 0.02f, minDistance, maxDistance);
			}
			y = Mathf.Clamp(y, yMinLimit, yMaxLimit);
		}
		if (camera != null)
		{
			camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, defaultFov, Mathf.Clamp01(fovDamping * Time.deltaTime));
		}
		Place();
	}

	void Place()
	{
		if (target == null)
		{
			return;
		}
		Quaternion rotation = Quaternion.Euler(y, x, 0f);
		transform.rotation = rotation;
		transform.position = target.position + LookAtOffset - rotation * Vector3.forward * distance;
	}
}
