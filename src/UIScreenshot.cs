/*
 * Runs a photo mode. Create ends running animations, blocks input, pauses the game, remembers the
 * truck's camera, switches to the auto-rotate camera and hooks the pointer and button handlers,
 * which also unblocks input. Close undoes these steps; the Back path calls onDone before it. While
 * facebookProgress is set, Back asks for confirmation before leaving.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIScreenshot : Menu 
{
	public static bool facebookPhoto;
	
	private static UIScreenshot instance;

	[SerializeField]
	private UIButton3D back;
	
	[SerializeField]
	private UIButton cameraButton;
	
	[SerializeField]
	private UIButton3D facebook;
	
	[SerializeField]
	private Menu mtd;
	
	[SerializeField]
	private SpriteText facebook_money;
	
	
	[SerializeField]
	private Menu menu;
	
	/// <summary>
	/// Callback given to Create, run just before Close on each exit through Back or ConfirmExit.
	/// </summary>
	private OnDone onDone;
	
	public bool createFromPause;
	
	private byte[] bytes;
	
	private bool facebookProgress;
	
	[SerializeField]
	private UnityEngine.Transform backBlack;
	
	/// <summary>
	/// Set by BlockingUI: false while the pointer is over a UI object.
	/// </summary>
	private bool allowRotation = true;
	
	private Coroutine coroutine;
	
	/// <summary>
	/// Name of the camera that was active when Create ran; Close enables it again.
	/// </summary>
	public string previousCamera;
	
	public override void OnUpdateLanguage()
	{
		Language.Update(Menu.GetText("ui_screenshot/menu/back"), "DONE");
		Language.Update(Menu.GetText("ui_screenshot/menu/facebook/facebook_post"), "POST TO WALL");
	}
	
	protected override void OnEscapeKey()
	{
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		InputDelegateBack(ref ptr);
	}
	
	public static void Reset()
	{
		if(instance == null)
		{
			instance = Generator.UI.CreateImmediate("ui_screenshot", "ui_screenshot", "ui_screenshot", null, Vector3.zero, Quaternion.identity).GetComponent<UIScreenshot>();
			instance.Visibility = false;
		}
		facebookPhoto = false;

		instance.mtd.Visibility = false;
		instance.menu.Visibility = true;
		// Reward label; for example, a reward of 1500 reads +$1,500.
		instance.facebook_money.Text = "+" + string.Format("{0:$#,##0}", GameVars.PhotoReward);
	}
	
	public void OnApplicationFocus(bool focus)
	{
		if(focus)
		{
			FocusMenu();
		}
	}
	
	public void FocusMenu()
	{
		menu.Visibility = true;
		mtd.Visibility = false;
		backBlack.gameObject.SetActive(true);
	}
	
	public override void Awake()
	{
		// Set here as well, so the static instance exists as soon as the prefab wakes during
		// CreateImmediate.
		instance = this;
		
		facebook_money.Text = "+" + string.Format("{0:$#,##0}", GameVars.PhotoReward);
		
		facebookPhoto = false;
	}

	private void ConfirmExit(bool result)
	{
		// Acts only on a false answer to the upload prompt. It drops the upload state, clears
		// camera effects and stops the upload coroutine, then exits the same way Back does.
		if(!result)
		{
			facebookProgress = false;
			Generator.Cameras.CurrentCamera().RemoveEffects();
			StopCoroutine(coroutine);

			if(onDone != null)
			{
				onDone();
			}
			Close();
		}
	}
	
	private void InputDelegateBack(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if(facebookProgress)
			{
				Generator.UI.Confirm(ConfirmExit, "Upload in Progress", "It's best to wait until the photo is uploaded before continuing to ensure your cash is rewarded.", "OK, I'll wait", "I can't wait");
			}
			else
			{
				if(onDone != null)
				{
					onDone();
				}
				Close();
			}
		}
	}

	private void BlockingUI(POINTER_INFO ptr)
	{
		if(instance.Visibility)
		{
			// While the menu is visible, a pointer event over any UI object stops rotation and one
			// over empty space allows it.
			if(ptr.targetObj == null)
				allowRotation = true;
			else if(ptr.targetObj != null)
				allowRotation = false;
		}
	}

	void InputDelegateCamera(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Generator.Trucks.PlayerTruck.NextCameraScreenshot();
		}
	}
	
	private bool CheckInternet()
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			Generator.UI.Confirm(null, "Upload Photo", "You need to be connected to the internet to upload a photo!", "OK");
			return false;
		}
		else
		{
			return true;
		}
	}
	
	[Serializable]
	public class Permission
	{
		public string permission;
		public string status;
	}
	
	private void InputDelegateFacebook(ref POINTER_INFO ptr)
	{
		// Responds to PRESS, whereas the other buttons here wait for TAP.
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			Generator.UI.Confirm(UploadPhotoReponse, "Post Photo", "Connect to Facebook to:" +
		            			"\nPost photos to Facebook." +
		            			"\nWe will not post without your permission."+
		            			"\nYou can disconnect Facebook at any time in the options menu.", "Connect", "No Thanks");    
		}
	}
	
    void UploadPhotoReponse(bool response)
	{
		if(response)
		{
			// The coroutine is kept so that ConfirmExit can stop it.
			coroutine = StartCoroutine (UploadPhoto());
		}
	}
	
	private bool FBError(string text, string error)
	{
		return false;
	}
	
	void FinishUpload()
	{

		facebookProgress = false;
		mtd.Visibility = false;
		menu.Visibility = true;

		back.enabled = true;
		
		Generator.Cameras.CurrentCamera().RemoveEffects();
	}
	
	private IEnumerator UploadPhoto()
	{
		yield return null;
	}
	
	private WWWForm GetScreenshotForm()
	{
		int width = Screen.width;
		int height = Screen.height;
		// Captures the whole screen from the active render target into an RGB24 texture without
		// mipmaps. It then encodes the texture as PNG and attaches it as form field image with
		// file name screenshot.png. A local array is used, so the bytes field is left as it was.
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();
		byte[] bytes = tex.EncodeToPNG();
		WWWForm wwwForm = new WWWForm();
		wwwForm.AddBinaryData("image",bytes, "screenshot.png");
		
		return wwwForm;
	}
	
	public static void Close()
	{
		// Clears the downward look offset that Create set and resets the rotation.
		if(CameraRotate.Instance != null)
		{
			CameraRotate.Instance.LookAtOffset = Vector3.zero;
			CameraRotate.Instance.Reset();
		}
		
		Generator.Cameras.ResetCameras();
		
		Delayed.RunAll("UIScreenshot");
		instance.RemoveDelegates();
		UIManager.instance.RemoveMouseTouchPtrListener(instance.BlockingUI);

		// Unpausing and switching menus back on reverse Create's Pause(true, false) and ToggleOff.
		GameModeMachine.Pause(false);
		Menu.ToggleOn();
		
		Generator.Cameras.EnableCamera(instance.previousCamera);
		
		resumeMenu.Clear();
		
		Memory.Free();
		
		instance.Visibility = false;
	}
	
	public static void Create(OnDone del, Menu[] ignore = null)
	{
		EZAnimator.instance.EndAll();
		
		// Input stays blocked until AddDelegates finishes hooking the buttons at the end of this
		// method.
		UIManager.instance.blockInput = true;

		if(ignore != null)
			Menu.ToggleOff(ignore);
		
		GameModeMachine.Pause(true, false);
		
		if(instance == null)
		{
			instance = Generator.UI.CreateImmediate("ui_screenshot", "ui_screenshot", "ui_screenshot", null, Vector3.zero, Quaternion.identity).GetComponent<UIScreenshot>();
		}
		
		// The truck's current camera index selects the camera name that Close restores.
		instance.previousCamera = Generator.Trucks.PlayerTruck.CameraAngles[Generator.Trucks.PlayerTruck.currentCamera.Value];
		
		if(CameraRotate.Instance != null)
		{
			CameraRotate.Instance.LookAtOffset = Vector3.down * 1f;
		}
		Generator.Cameras.EnableCamera("Auto Rotate");
		CameraRotate.Instance.Reset();
		
		instance.Visibility = true;
		instance.mtd.Visibility = false;
		
		instance.onDone = del;

		UIManager.instance.AddMouseTouchPtrListener(instance.BlockingUI);
		
		instance.AddDelegates();
	}
	
	public void AddDelegates()
	{
		back.SetInputDelegate(InputDelegateBack);
		facebook.SetInputDelegate(InputDelegateFacebook);
		cameraButton.SetInputDelegate(InputDelegateCamera);
		UIManager.instance.blockInput = false;

	}
	
	public void RemoveDelegates()
	{
		back.RemoveInputDelegate(InputDelegateBack);
		facebook.RemoveInputDelegate(InputDelegateFacebook);
		cameraButton.RemoveInputDelegate(InputDelegateCamera);
	}
}
