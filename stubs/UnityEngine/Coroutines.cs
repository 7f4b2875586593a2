// Stand-in for the Unity engine: coroutines, yield instructions, Invoke, and WWW (file:// and loopback http only).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal Coroutines.Phase phase;
		internal double until;
		internal int frame;
		internal object waitOn;
	}

	internal static class Coroutines
	{
		internal enum Phase { Update, Seconds, Fixed, EndOfFrame, Wait }
		sealed class Invocation { public MonoBehaviour owner; public string name; public double time; public float rate; public bool cancelled; }
		static readonly List<Coroutine> list = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			c.stack.Push(routine);
			list.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			while (true)
			{
				if (c.done) return;
				if (!Object.Alive(c.owner) || !c.owner.go.activeInHierarchy) { c.done = true; return; }
				IEnumerator e = c.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); c.done = true; return; }
				if (c.done) return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) { c.done = true; return; }
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.waitOn = null;
				c.frame = Time.frameCount + 1;
				if (y is WaitForSeconds w) { c.phase = Phase.Seconds; c.until = Time.timeExact + w.seconds; }
				else if (y is WaitForFixedUpdate) c.phase = Phase.Fixed;
				else if (y is WaitForEndOfFrame) c.phase = Phase.EndOfFrame;
				else if (y is Coroutine || y is WWW) { c.phase = Phase.Wait; c.waitOn = y; }
				else c.phase = Phase.Update;
				return;
			}
		}

		static bool Ready(Coroutine c, Phase p)
		{
			if (p != Phase.Update) return c.phase == p;
			switch (c.phase)
			{
				case Phase.Update: return Time.frameCount >= c.frame;
				case Phase.Seconds: return Time.frameCount >= c.frame && Time.timeExact >= c.until - 1e-9;
				case Phase.Wait:
					if (Time.frameCount < c.frame) return false;
					// A pending download is awaited here, blocking the frame until it finishes,
					// whereas Unity resumes the coroutine in a later frame once the download is
					// done.
					if (c.waitOn is WWW www) { www.WaitDone(); return true; }
					return ((Coroutine)c.waitOn).done;
			}
			return false;
		}

		internal static void Run(Phase p)
		{
			int n = list.Count;
			for (int i = 0; i < n; i++)
			{
				Coroutine c = list[i];
				if (!c.done && Ready(c, p)) Advance(c);
			}
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in list)
				if (c.owner == (object)owner && !c.done && which(c)) c.done = true;
		}

		internal static void Compact()
		{
			list.RemoveAll(c => c.done);
			invokes.RemoveAll(i => i.cancelled);
		}

		internal static void Clear()
		{
			list.Clear();
			invokes.Clear();
		}

		internal static void AddInvoke(MonoBehaviour owner, string name, float delay, float rate)
		{
			invokes.Add(new Invocation { owner = owner, name = name, time = Time.timeExact + delay, rate = rate });
		}

		internal static void RunInvokes()
		{
			int n = invokes.Count;
			for (int i = 0; i < n; i++)
			{
				Invocation v = invokes[i];
				if (v.cancelled || Time.timeExact < v.time - 1e-9) continue;
				if (!Object.Alive(v.owner)) { v.cancelled = true; continue; }
				if (v.rate > 0f) v.time += v.rate;
				else v.cancelled = true;
				Host.InvokeMethod(v.owner, v.name, null);
			}
			Compact();
		}

		internal static void CancelInvoke(MonoBehaviour owner, string name)
		{
			foreach (Invocation v in invokes)
				if (v.owner == (object)owner && (name == null || v.name == name)) v.cancelled = true;
		}
	}

	/// <summary>Downloads from file:// paths and loopback http (127.0.0.1, localhost); any other address fails.</summary>
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task<byte[]> task;
		string err;
		byte[] data;

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) { err = "Invalid URL: " + url; return; }
			if (uri.IsFile)
			{
				try { data = File.ReadAllBytes(uri.LocalPath); }
				catch (Exception e) { err = "Couldn't open file " + uri.LocalPath + ": " + e.Message; }
				return;
			}
			if ((uri.Scheme != "http" && uri.Scheme != "https") || !uri.IsLoopback) { err = "Cannot connect to destination host"; return; }
			task = Fetch(uri, postData, headers);
		}

		static async Task<byte[]> Fetch(Uri uri, byte[] postData, Dictionary<string, string> headers)
		{
			var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
			if (postData != null)
			{
				req.Content = new ByteArrayContent(postData);
				string type;
				// Of the given headers only Content-Type is sent, and only with post data, while
				// Unity sends the other headers too.
				if (headers != null && headers.TryGetValue("Content-Type", out type)) req.Content.Headers.TryAddWithoutValidation("Content-Type", type);
			}
			using (HttpResponseMessage res = await client.SendAsync(req).ConfigureAwait(false))
			{
				res.EnsureSuccessStatusCode();
				return await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
			}
		}

		internal void WaitDone()
		{
			if (task == null || data != null || err != null) return;
			try { data = task.GetAwaiter().GetResult(); }
			catch (Exception e) { err = e.Message; }
		}

		public string url { get; private set; }
		public string error { get { WaitDone(); return err; } }
		public byte[] bytes { get { WaitDone(); return data ?? new byte[0]; } }
		public string text { get { WaitDone(); return data == null ? "" : Encoding.UTF8.GetString(data); } }
		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				if (!t.LoadImage(bytes)) t.Resize(8, 8);
				return t;
			}
		}
		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (!tex.LoadImage(bytes)) tex.Resize(8, 8);
		}
		/// <summary>
		/// Does nothing, so a running request is not stopped, unlike Unity, where Dispose aborts
		/// the download.
		/// </summary>
		public void Dispose() { }
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, byte[]>> fields = new List<KeyValuePair<string, byte[]>>();
		readonly List<string[]> files = new List<string[]>();

		/// <summary>
		/// Fields are only collected, since this stub has no AddField and exposes neither data nor
		/// headers, unlike Unity's WWWForm.
		/// </summary>
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			fields.Add(new KeyValuePair<string, byte[]>(fieldName, contents));
			files.Add(new[] { fieldName, fileName ?? "file.dat", mimeType ?? "application/octet-stream" });
		}
	}
}
