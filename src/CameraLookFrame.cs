using UnityEngine;

/// <summary>
/// Keeps two targets in frame (the drag finish: both trucks). It sits behind the followed body,
/// far enough back to take in both targets plus a margin, and eases there with damping seconds of
/// lag, looking at their midpoint.
/// </summary>
public class CameraLookFrame : CameraBase
{
	public Transform first;
	public Transform second;
	public Transform follow;
	public float distance = 5f;
	public float height = 3f;
	public float lookHeight = 1.2f;
	public float margin = 3f;
	public float damping = 0.5f;

	void LateUpdate()
	{
		if (first == null || second == null)
		{
			return;
		}
		Vector3 middle = (first.position + second.position) * 0.5f;
		Vector3 back = follow != null ? -follow.forward : -transform.forward;
		back.y = 0f;
		back = back.sqrMagnitude > 0.0001f ? back.normalized : Vector3.back;
		float span = Mathf.Max(distance, Vector3.Distance(first.position, second.position) * 0.5f + margin);
		Vector3 wanted = middle + back * span + Vector3.up * height;
		transform.position = damping > 0f ? Vector3.Lerp(transform.position, wanted, Mathf.Clamp01(Time.deltaTime / damping)) : wanted;
		transform.LookAt(middle + Vector3.up * lookHeight);
	}
}
