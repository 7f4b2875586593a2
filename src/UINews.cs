/*
 * Shows a news page whose title, text, link and picture come from GameVars. Create builds the page
 * once, caches it in the static instance and shows it. If GameVars already succeeded, it fills the
 * page through a Delayed call. Otherwise it asks GameVars to retrieve, and the onNewsLoaded or
 * onNewsFailed handlers that Awake subscribed fill the page later. Loading the news picks an image
 * URL by screen width, and when the page is visible it downloads the image in a coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

public class UINews : Menu
{
	[SerializeField]
	private SpriteText title;

	[SerializeField]
	private SpriteText content;

	[SerializeField]
	private SpriteText linkname;

	[SerializeField]
	private UIButton3D back;

	[SerializeField]
	private UIButton3D gotoLink;

	[SerializeField]
	private Renderer texture;

	private bool gotTexture;

	private string imagePath = string.Empty;

	private string newsLink = string.Empty;

	private Texture2D newTexture;

	public bool created;

	private bool awake;

	protected static UINews instance;

	public static UINews Instance
	{
		get
		{
			return UINews.instance;
		}
	}

	public UINews()
	{
	}

	public static void Cancel()
	{
		if (UINews.instance != null)
		{
			// Stopping a coroutine by name only reaches coroutines started by name, which is how
			// LoadImage starts GetImage.
			UINews.instance.StopCoroutine("LoadGameVars");
			UINews.instance.StopCoroutine("GetImage");
		}
	}

	public static void Create()
	{
		if (UINews.instance == null)
		{
			UINews.instance = Generator.UI.CreateImmediate("ui_news", "ui_news", "ui_news", null, Vector3.zero, Quaternion.identity).GetComponent<UINews>();
			UINews.instance.title.Text = "News";
			UINews.instance.content.Text = "Downloading news...";
			UINews.instance.linkname.Text = string.Empty;
			UINews.instance.newsLink = string.Empty;
			UINews.instance.created = true;
		}
		UINews.instance.Visibility = true;
		UINews.instance.Clickable = true;
		// Awake is called by hand on every Create, and its awake flag keeps the input delegates
		// and GameVars events from being added twice.
		UINews.instance.Awake();
		UINews.instance.LoadImage();
		if (GameVars.Success)
		{
			// Earlier calls queued under the UINews tag are removed before a new one is queued
			// under the same tag.
			Delayed.RemoveAll("UINews");
			Delayed.Skip(new Action(UINews.instance.LoadNewsFromGameVars), 1, "UINews");
			return;
		}
		GameVars.Retrieve();
	}

	private IEnumerator GetImage()
	{
		WWW www = new WWW(this.imagePath);
		yield return www;
		// The downloaded image's size sets up a new ARGB32 texture without mipmaps before the
		// bytes are loaded into it. If isBogus rejects the result, gotTexture stays false, so a
		// later LoadImage tries again.
		this.newTexture = new Texture2D(www.texture.width, www.texture.height, TextureFormat.ARGB32, false);
		www.LoadImageIntoTexture(this.newTexture);
		if (!this.newTexture.isBogus())
		{
			this.gotTexture = true;
			this.texture.material.mainTexture = this.newTexture;
		}
		yield break;
	}

	public void LoadImage()
	{
		// Skips the download once a picture has been accepted, or while no image URL is known yet.
		if (!this.gotTexture && this.imagePath != string.Empty)
		{
			base.StartCoroutine("GetImage");
		}
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		// Clears the static reference so the next Create builds a new page, and lets go of the
		// GameVars events that Awake subscribed to.
		UINews.instance = null;
		GameVars.Instance.onNewsLoaded -= new Action(this.LoadNewsFromGameVars);
		GameVars.Instance.onNewsFailed -= new Action(this.LoadNewsFromGameVarsFailed);
	}

	private void InputDelegateBack(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			GameModeMachine.Pause(false);
			this.Visibility = false;
		}
	}

	private void InputDelegateGotoLink(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			this.Visibility = false;
			Application.OpenURL(this.newsLink);
		}
	}

	public override void Awake()
	{
		base.Awake();
		if (this.awake)
		{
			return;
		}
		this.awake = true;
		this.back.SetInputDelegate(new EZInputDelegate(this.InputDelegateBack));
		this.gotoLink.SetInputDelegate(new EZInputDelegate(this.InputDelegateGotoLink));
		GameVars.Instance.onNewsLoaded += new Action(this.LoadNewsFromGameVars);
		GameVars.Instance.onNewsFailed += new Action(this.LoadNewsFromGameVarsFailed);
	}

	public void LoadNewsFromGameVars()
	{
		this.title.Text = GameVars.NewsValue("title");
		this.content.Text = GameVars.NewsValue("content");
		this.linkname.Text = GameVars.NewsValue("link_title");
		this.newsLink = GameVars.NewsValue("link");
		// Only screens wider than 480 pixels get image_large, so a screen exactly 480 wide still
		// gets image_small.
		if (Screen.width > 480)
		{
			this.imagePath = GameVars.NewsValue("image_large");
		}
		else
		{
			this.imagePath = GameVars.NewsValue("image_small");
		}
		// A hidden page keeps the URL, and the next Create calls LoadImage.
		if (this.Visibility)
		{
			this.LoadImage();
		}
	}

	public void LoadNewsFromGameVarsFailed()
	{
		this.title.Text = "News";
		this.content.Text = "Sorry, news is unavailable at the moment.";
		this.linkname.Text = string.Empty;
		this.newsLink = string.Empty;
	}

	protected override void OnEscapeKey()
	{
		POINTER_INFO ptr = new POINTER_INFO()
		{
			evt = POINTER_INFO.INPUT_EVENT.TAP
		};
		this.InputDelegateBack(ref ptr);
	}

	public override void OnUpdateLanguage()
	{
		Language.Update(Menu.GetText("ui_news/back"), "BACK");
	}
}
