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

	// Blank placeholder art: a PNG header of that size.
	protected void Png(string resource, int width = 8, int height = 8)
	{
		byte[] png = new byte[33];
		new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82 }.CopyTo(png, 0);
		png[19] = (byte)width; png[23] = (byte)height;
		Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Resources.folder, resource)));
		File.WriteAllBytes(Path.Combine(Resources.folder, resource + ".png"), png);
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

// Receives what the scripts send to an object.
public class Listener : MonoBehaviour
{
	public List<string> received = new List<string>();

	void ProcessKeys(string text) { received.Add("ProcessKeys " + text); }
	void Salsa_OnTalkStatusChanged(CrazyMinnow.SALSA.SalsaStatus s) { received.Add("talk " + ((Component)s.instance).gameObject.name + " " + s.clipName + " " + s.isTalking); }
	void RandomEyes_OnLookStatusChanged(CrazyMinnow.SALSA.RandomEyesLookStatus s) { received.Add("look " + s.lookPosition); }
	void RandomEyes_OnCustomShapeChanged(CrazyMinnow.SALSA.RandomEyesCustomShapeStatus s) { received.Add("shape " + s.shapeName + " " + s.isOn); }
	void SaveAnswer(object answer) { received.Add("SaveAnswer " + string.Join(",", ((System.Collections.IList)answer).Cast<object>())); }
	void ShowRestart() { received.Add("ShowRestart"); }
	void Investigate(object mouse) { received.Add("Investigate " + mouse); }
	void Interact(object mouse) { received.Add("Interact " + mouse); }
	void SpeakTo(object mouse) { received.Add("SpeakTo " + mouse); }
	void Collect(object mouse) { received.Add("Collect " + mouse); }
}


public static class Wav
{
	// A 16-bit mono clip at 8000 Hz: a 440 Hz tone of each amplitude for that many seconds (0: silence).
	public static void Write(string path, params float[] amplitudeAndSeconds)
	{
		System.Collections.Generic.List<short> samples = new System.Collections.Generic.List<short>();
		for (int part = 0; part < amplitudeAndSeconds.Length; part += 2)
			for (int i = 0; i < (int)(amplitudeAndSeconds[part + 1] * 8000); i++)
				samples.Add((short)(amplitudeAndSeconds[part] * 32767 * System.Math.Sin(2 * System.Math.PI * 440 * i / 8000)));
		System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
		using (System.IO.BinaryWriter w = new System.IO.BinaryWriter(System.IO.File.Create(path)))
		{
			w.Write("RIFF".ToCharArray()); w.Write(36 + samples.Count * 2); w.Write("WAVEfmt ".ToCharArray());
			w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
			w.Write("data".ToCharArray()); w.Write(samples.Count * 2);
			foreach (short s in samples) w.Write(s);
		}
	}
}
