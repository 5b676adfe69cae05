using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts a new scene: the stand-in reset, the game's statics reset, and a folder of its
// own for Resources and the web folder.
public class Scene : IDisposable
{
	protected string folder = Path.Combine(Path.GetTempPath(), "scene-" + Guid.NewGuid());

	public Scene()
	{
		Engine.Reset();
		new _crDialogue().ResetDialogue();
		Globals.MainKeys = null;
		Globals.playMode = ePlaymode.Playing;
		Resources.folder = Path.Combine(folder, "Resources");
		WWW.folder = Path.Combine(folder, "www");
		Directory.CreateDirectory(Resources.folder);
	}

	public void Dispose() { Directory.Delete(folder, true); }

	protected void Write(string path, string text)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, text);
	}

	protected void Dialogue(string name, params string[] lines) { Write(Path.Combine(Resources.folder, name + ".txt"), string.Join("\n", lines)); }

	// Runs frames; a script's exception fails the test.
	protected static void Frames(int count)
	{
		for (int i = 0; i < count; i++) Engine.Frame();
		Assert.DoesNotContain(Debug.logged, line => line.StartsWith("Exception"));
	}

	protected static GameObject Make(string name, Vector3 position, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	// The texts that the last frame drew with controls of that kind.
	protected static List<string> Drawn(string kind) { return GUI.drawn.Where(c => c.kind == kind).Select(c => c.text).ToList(); }

	protected static DrawnControl Control(string text) { return GUI.drawn.Last(c => c.text == text); }

	// A click on the middle of a control drawn in the last frame, then one frame.
	protected static void ClickOn(string text)
	{
		Rect r = Control(text).rect;
		Input.Click(r.x + r.width / 2, r.y + r.height / 2);
		Frames(1);
	}
}
