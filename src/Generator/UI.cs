using UnityEngine;
using System;
using System.Collections;
using SD.Tools.Algorithmia.GeneralDataStructures;

namespace Generator
{
	/// <summary>
	/// Menus and the shared dialogs. UI prefabs are loaded from "Assets/UI_ALL/" and registered under
	/// a type, so that a mode can clear the menus it made.
	/// </summary>
	public static class UI
	{
		static MultiValueDictionary<string, ObjectContainer> uiContainers = new MultiValueDictionary<string, ObjectContainer>();
		static int infoCount = 0;

		public static GameObject CreateImmediate(string name, string type, string path)
		{
			return CreateImmediate(name, type, path, null, Vector3.zero, Quaternion.identity);
		}

		/// <summary>
		/// Position and rotation are local to the parent.
		/// </summary>
		public static GameObject CreateImmediate(string name, string type, string path, Transform parent, Vector3 position, Quaternion rotation)
		{
			GameObject o = null;

			try
			{
				o = (GameObject)GameObject.Instantiate(Resources.Load("Assets/UI_ALL/" + path));
				o.transform.parent = parent;
				o.transform.localPosition = position;
				o.transform.localRotation = rotation;
				o.name = name;

				ObjectContainer ctr = new ObjectContainer(type, parent, position, rotation, null, name, 0);
				ctr.obj = o;
				ctr.created = true;
				if (type != null)
					uiContainers.Add(type, ctr);
			}
			catch (Exception e)
			{
				Debug.LogException(new Exception(string.Format("Unable to load prefab {0} due to: {1}", path, e.Message)));
			}

			return o;
		}

		/// <summary>
		/// Destroys the menus of this type only; the other types stay registered.
		/// </summary>
		public static void ClearAllFromType(string type)
		{
			if (!uiContainers.ContainsKey(type))
				return;

			foreach (ObjectContainer ctr in uiContainers.GetValues(type, true))
			{
				if (ctr.obj != null)
					GameObject.Destroy(ctr.obj);
				ctr.obj = null;
				ctr.parent = null;
			}
			uiContainers.Remove(type);
		}

		/// <summary>
		/// The folder under "Assets/Levels/" that holds the level screenshots.
		/// </summary>
		public static string ScreenshotPath()
		{
			return "Screenshots_High";
		}

		static UIConfirm Dialog
		{
			get
			{
				if (UIConfirm.Instance == null)
					UIConfirm.Instance = (UIConfirm)GameObject.FindObjectOfType(typeof(UIConfirm));
				return UIConfirm.Instance;
			}
		}

		static UIConfirmInfo InfoDialog
		{
			get
			{
				if (UIConfirmInfo.Instance == null)
					UIConfirmInfo.Instance = (UIConfirmInfo)GameObject.FindObjectOfType(typeof(UIConfirmInfo));
				return UIConfirmInfo.Instance;
			}
		}

		/// <summary>
		/// A message with a single OK button; the callback runs when it is closed.
		/// </summary>
		public static void Confirm(Action callback, string title, string body, string ok)
		{
			Dialog.SetEventDelegate(callback);
			Show(title, body, ok, null);
		}

		/// <summary>
		/// As above; closeInfo first takes down the info box, so the message is not left behind it.
		/// </summary>
		public static void Confirm(Action callback, string title, string body, string ok, bool closeInfo)
		{
			if (closeInfo)
				CloseInfo();
			Confirm(callback, title, body, ok);
		}

		/// <summary>
		/// A question with OK and Cancel; the callback gets true for OK.
		/// </summary>
		public static void Confirm(Action<bool> callback, string title, string body, string ok, string cancel)
		{
			Dialog.SetEventDelegate(callback);
			Show(title, body, ok, cancel);
		}

		public static void Confirm(Action<bool> callback, string title, Texture2D image, string ok, string cancel)
		{
			Dialog.SetEventDelegate(callback);
			Dialog.SetImage(Vector2.zero, image);
			Show(title, string.Empty, ok, cancel);
		}

		public static void Confirm(Action callback, string title, Texture2D image, Vector2 offset, string ok)
		{
			Dialog.SetEventDelegate(callback);
			Dialog.SetImage(offset, image);
			Show(title, string.Empty, ok, null);
		}

		/// <summary>
		/// Without a cancel text only the OK-only button is shown. The pointer listeners are held
		/// off while the dialog is up; UIConfirm.Close lets them go again.
		/// </summary>
		static void Show(string title, string body, string ok, string cancel)
		{
			UIConfirm c = Dialog;
			c.titleText.Text = title;
			c.bodyText.Text = body;

			c.btnOk.gameObject.SetActive(cancel != null);
			c.btnCancel.gameObject.SetActive(cancel != null);
			c.btnOkOnly.gameObject.SetActive(cancel == null);

			if (cancel == null)
			{
				c.okOnlyText.Text = ok;
			}
			else
			{
				SetLabel(c.btnOk, ok);
				SetLabel(c.btnCancel, cancel);
			}

			UIManager.instance.AllowListeners = false;
			c.Visibility = true;
		}

		static void SetLabel(UIButton3D button, string text)
		{
			SpriteText label = button.GetComponentInChildren<SpriteText>();
			if (label != null)
				label.Text = text;
		}

		public static void CloseConfirm()
		{
			Dialog.Close();
		}

		public static void Info(string text)
		{
			Info(text, string.Empty);
		}

		public static void Info(string text, string tip)
		{
			UIConfirmInfo i = InfoDialog;
			infoCount++;
			i.bodyText.Text = text;
			i.tipText.Text = tip;
			i.Visibility = true;
		}

		/// <summary>
		/// Shows the text, lets it be drawn for a frame, then runs whenShown and takes the info
		/// down again, unless the action put up an info of its own.
		/// </summary>
		public static void Info(string text, Action whenShown)
		{
			Info(text, string.Empty);
			InfoDialog.StartCoroutine(RunInfo(whenShown, infoCount));
		}

		static IEnumerator RunInfo(Action whenShown, int count)
		{
			yield return null;
			whenShown();
			if (count == infoCount)
				CloseInfo();
		}

		public static void CloseInfo()
		{
			InfoDialog.Visibility = false;
		}
	}
}
