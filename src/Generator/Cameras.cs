using UnityEngine;
using System.Collections.Generic;

namespace Generator
{
	/// <summary>
	/// The game cameras by name. Each is its own object with a Camera and a CameraBase; one at a
	/// time is enabled, the current one.
	/// </summary>
	public static class Cameras
	{
		public static Dictionary<string, CameraContainer> CameraList = new Dictionary<string, CameraContainer>();
		static CameraContainer current;

		/// <summary>
		/// Drops the cameras that went with their owner or were destroyed.
		/// </summary>
		public static void ManualUpdate()
		{
			foreach (CameraContainer ctr in new List<CameraContainer>(CameraList.Values))
			{
				if (ctr.Camera == null || ((object)ctr.Owner != null && ctr.Owner == null))
					Remove(ctr);
			}
		}

		public static CameraBase CreateRotate(string name, GameObject owner, Transform target, float distance)
		{
			CameraRotate camera = Add<CameraRotate>(name, owner, false);
			camera.target = target;
			camera.distance = distance;
			return camera;
		}

		/// <summary>
		/// A fixed camera. With attach, it is mounted on the target: position and rotation are then
		/// local to it.
		/// </summary>
		public static CameraBase CreateStatic(string name, Object owner, Transform target, Vector3 position, Quaternion rotation, float fov, bool playerCanUse, float height = 0f, bool attach = false)
		{
			CameraBase camera = Add<CameraBase>(name, owner, playerCanUse);
			if (attach && target != null)
				camera.transform.parent = target;
			camera.transform.localPosition = position + Vector3.up * height;
			camera.transform.localRotation = rotation;
			camera.defaultFov = fov;
			camera.camera.fieldOfView = fov;
			return camera;
		}

		public static CameraBase CreateLookFrame(string name, Object owner, Transform first, Transform second, float distance, float height, float lookHeight, float margin, Component follow, float damping, bool playerCanUse)
		{
			CameraLookFrame camera = Add<CameraLookFrame>(name, owner, playerCanUse);
			camera.first = first;
			camera.second = second;
			camera.follow = follow != null ? follow.transform : null;
			camera.distance = distance;
			camera.height = height;
			camera.lookHeight = lookHeight;
			camera.margin = margin;
			camera.damping = damping;
			return camera;
		}

		/// <summary>
		/// A camera already under this name is replaced. New cameras start disabled.
		/// </summary>
		static T Add<T>(string name, Object owner, bool playerCanUse) where T : CameraBase
		{
			CameraContainer old;
			if (CameraList.TryGetValue(name, out old))
				Remove(old);

			GameObject o = new GameObject(name);
			o.AddComponent<Camera>();
			T camera = o.AddComponent<T>();
			CameraList[name] = new CameraContainer(owner, camera, name, playerCanUse);
			Switch(CameraList[name], false);
			return camera;
		}

		static void Switch(CameraContainer ctr, bool on)
		{
			if (ctr.Camera == null)
				return;
			ctr.Camera.enabled = on;
			if (ctr.Camera.camera != null)
				ctr.Camera.camera.enabled = on;
		}

		static void Remove(CameraContainer ctr)
		{
			if (ctr.Camera != null)
				Object.Destroy(ctr.Camera.gameObject);
			CameraList.Remove(ctr.Name);
			if (current == ctr)
				current = null;
		}

		/// <summary>
		/// Makes the named camera the current one and switches the others off. An unknown name
		/// changes nothing.
		/// </summary>
		public static void EnableCamera(string name)
		{
			CameraContainer ctr;
			if (name == null || !CameraList.TryGetValue(name, out ctr))
				return;

			foreach (CameraContainer other in CameraList.Values)
			{
				if (other != ctr)
					Switch(other, false);
			}
			Switch(ctr, true);
			current = ctr;
		}

		public static void DisableCamera(string name)
		{
			CameraContainer ctr;
			if (CameraList.TryGetValue(name, out ctr))
			{
				Switch(ctr, false);
				if (current == ctr)
					current = null;
			}
		}

		public static CameraBase CurrentCamera()
		{
			return current != null ? current.Camera : null;
		}

		/// <summary>
		/// Takes the effects off every camera and gives back its own field of view.
		/// </summary>
		public static void ResetCameras()
		{
			foreach (CameraContainer ctr in CameraList.Values)
			{
				if (ctr.Camera != null)
					ctr.Camera.RemoveEffects();
			}
		}

		public static void ClearAll()
		{
			foreach (CameraContainer ctr in new List<CameraContainer>(CameraList.Values))
				Remove(ctr);
		}

		public static void ClearAllFromOwner(Object owner)
		{
			foreach (CameraContainer ctr in new List<CameraContainer>(CameraList.Values))
			{
				if (ctr.Owner == owner)
					Remove(ctr);
			}
		}
	}
}
