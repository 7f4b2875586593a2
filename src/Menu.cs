using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Base of every screen. Hiding a menu turns off the renderers, colliders and controls below it,
/// so the menu's own Update and coroutines keep running while it is hidden. A menu nested inside
/// another shows only while every menu above it is shown.
/// </summary>
public class Menu : MonoBehaviour
{
	protected bool visibility = true;

	/// <summary>
	/// The menus hidden by ToggleOff, shown again by ToggleOn.
	/// </summary>
	protected static List<Menu> resumeMenu = new List<Menu>();

	static int shownCount;
	static bool escapeHandled;

	int shownAt;
	bool escapeBlocked;
	bool clickable = true;
	bool labelled;
	string language;

	public virtual bool Visibility
	{
		get
		{
			return visibility;
		}
		set
		{
			visibility = value;
			SetVisibility(value);
		}
	}

	/// <summary>
	/// False turns off the colliders and controls of the menu, so nothing in it can be tapped.
	/// </summary>
	public bool Clickable
	{
		get
		{
			return clickable;
		}
		set
		{
			clickable = value;
			Apply(visibility);
		}
	}

	/// <summary>
	/// The shown screen most recently brought up. A screen is a menu at the root of its objects, or
	/// a nested one that takes Escape itself (an overlay); plain Menu groups are parts of a screen.
	/// </summary>
	public static Menu Front
	{
		get
		{
			Menu front = null;
			foreach (Menu m in (Menu[])FindObjectsOfType(typeof(Menu)))
			{
				if (m.visibility && m.IsScreen && (front == null || m.shownAt > front.shownAt))
					front = m;
			}
			return front;
		}
	}

	bool IsScreen
	{
		get
		{
			if (GetType() == typeof(Menu))
				return false;
			return !Nested || GetType().GetMethod("OnEscapeKey", BindingFlags.Instance | BindingFlags.NonPublic).DeclaringType != typeof(Menu);
		}
	}

	bool Nested
	{
		get
		{
			for (Transform p = transform.parent; p != null; p = p.parent)
			{
				if (p.GetComponent<Menu>() != null)
					return true;
			}
			return false;
		}
	}

	/// <summary>
	/// True while a menu whose object has this name is shown.
	/// </summary>
	public static bool IsActive(string name)
	{
		foreach (Menu m in (Menu[])FindObjectsOfType(typeof(Menu)))
		{
			if (m.visibility && m.name == name)
				return true;
		}
		return false;
	}

	/// <summary>
	/// The label at a path that starts with the name of the menu's root object, e.g.
	/// "ui_options/back/title". Null when the path is not found.
	/// </summary>
	public static SpriteText GetText(string path)
	{
		int slash = path.IndexOf('/');
		GameObject root = GameObject.Find(slash < 0 ? path : path.Substring(0, slash));
		if (root == null)
			return null;

		Transform t = slash < 0 ? root.transform : root.transform.Find(path.Substring(slash + 1));
		return t == null ? null : t.GetComponent<SpriteText>();
	}

	/// <summary>
	/// Hides every shown screen except those in ignore, and keeps them to be shown again by
	/// ToggleOn.
	/// </summary>
	public static void ToggleOff(Menu[] ignore)
	{
		foreach (Menu m in (Menu[])FindObjectsOfType(typeof(Menu)))
		{
			if (m.visibility && !m.Nested && System.Array.IndexOf(ignore, m) < 0)
			{
				m.Visibility = false;
				resumeMenu.Add(m);
			}
		}
	}

	public static void ToggleOn()
	{
		foreach (Menu m in resumeMenu)
		{
			if (m != null)
				m.Visibility = true;
		}
	}

	/// <summary>
	/// Shows or hides the objects of this menu. Nested menus keep their own state: their objects
	/// show only when they are shown themselves.
	/// </summary>
	protected void SetVisibility(bool value)
	{
		if (value)
		{
			shownAt = ++shownCount;
			// A menu brought up by this very Escape press does not take it as well.
			escapeBlocked = EscapePressed;
		}
		Apply(value);
	}

	void Apply(bool value)
	{
		bool shown = value;
		for (Transform p = transform.parent; p != null; p = p.parent)
		{
			Menu m = p.GetComponent<Menu>();
			if (m != null && !m.visibility)
				shown = false;
		}
		Show(transform, shown, clickable);
	}

	static void Show(Transform t, bool shown, bool click)
	{
		foreach (Renderer r in t.GetComponents<Renderer>())
			r.enabled = shown;
		foreach (Collider c in t.GetComponents<Collider>())
			c.enabled = shown && click;
		foreach (MonoBehaviour b in t.GetComponents<MonoBehaviour>())
		{
			IUIObject control = b as IUIObject;
			if (control != null)
				control.controlIsEnabled = shown && click;
		}

		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			Menu m = child.GetComponent<Menu>();
			if (m != null)
				Show(child, shown && m.visibility, click && m.clickable);
			else
				Show(child, shown, click);
		}
	}

	static bool EscapePressed
	{
		get
		{
			return PlayerActions.Cancel.WasPressed;
		}
	}

	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
	}

	/// <summary>
	/// Relabels the menu on its first frame and whenever the language changes, and passes an
	/// Escape press to the screen in front.
	/// </summary>
	public virtual void Update()
	{
		if (!labelled || language != Language.Current)
		{
			labelled = true;
			language = Language.Current;
			OnUpdateLanguage();
		}

		if (!EscapePressed)
		{
			escapeHandled = false;
			escapeBlocked = false;
		}
		else if (!escapeHandled && !escapeBlocked && visibility && Front == this)
		{
			escapeHandled = true;
			OnEscapeKey();
		}
	}

	public virtual void OnDestroy()
	{
		resumeMenu.Remove(this);
	}

	public virtual void OnUpdateLanguage()
	{
	}

	protected virtual void OnEscapeKey()
	{
	}
}
