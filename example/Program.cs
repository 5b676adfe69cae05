/*
 * The start: does the engine's part for one scene, Dr Evie's. It builds the scene from the
 * project's own components and plays it with commands read from standard input, one a line:
 *   frames N        run N frames (0.02 s each)
 *   key NAME        press a key (return, up, down, ...) and run a frame
 *   click X Y       click at a GUI point (from the top left of the 1280 x 720 screen), run a frame
 *   type TEXT       type text and run a frame
 *   screen          print what the last frame drew and the doctor's blend shape weights
 * Log lines print as they come; the end of the input ends the program.
 */
using System;
using System.Linq;
using CrazyMinnow.SALSA;
using UnityEngine;

static class Program
{
	static readonly string[] shapeNames = { "small", "medium", "large", "up", "down", "left", "right", "blink" };

	static Texture2D Art(string name) { return (Texture2D)Resources.Load("art/" + name, typeof(Texture2D)); }

	static Transform Place(string name, float x, float y, float z)
	{
		GameObject go = new GameObject(name);
		go.transform.position = new Vector3(x, y, z);
		return go.transform;
	}

	static void Main()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<BlurEffect>();
		new GameObject("Globals").AddComponent<Globals>();

		// The doctor, set up as the scene holds her before she wakes.
		GameObject doctor = new GameObject("Doctor");
		doctor.SetActive(false);
		doctor.transform.position = new Vector3(1.6f, 0.6f, 3);
		SkinnedMeshRenderer mesh = doctor.AddComponent<SkinnedMeshRenderer>();
		Salsa3D salsa = doctor.AddComponent<Salsa3D>();
		doctor.GetComponent<AudioSource>().playOnAwake = false;
		salsa.audioClip = (AudioClip)Resources.Load("audio_files/intro/intro1", typeof(AudioClip));
		salsa.broadcast = true;
		salsa.broadcastReceivers = new[] { doctor };
		RandomEyes3D eyes = doctor.AddComponent<RandomEyes3D>();
		eyes.dynamicCustomShapes = new[] { "None" };
		EvieDialogueStyle_ hud = doctor.AddComponent<EvieDialogueStyle>().DialogueHUD;
		hud.EvieDialogPos = Place("EvieDialogPos", -1.2f, 0.9f, 3);
		hud.ResponseDialogPos = Place("ResponseDialogPos", -1.2f, -0.2f, 3);
		hud.textBackground = Art("bubble");
		hud.callout_tail = Art("tail");
		hud.WINpointer = Art("pointer_win");
		hud.OSXpointer = Art("pointer_osx");
		hud.dialogueFiles = new[] { "dialogues/greeting", "dialogues/questions", "dialogues/goodbye" };
		doctor.AddComponent<EvieDialogueActions>().salsa3D = salsa;
		doctor.AddComponent<crActions>().CanSpeakTo = true;
		doctor.AddComponent<Collider>();
		doctor.SetActive(true);

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] word = line.Trim().Split(new[] { ' ' }, 2);
			string rest = word.Length > 1 ? word[1] : "";
			switch (word[0])
			{
				case "frames":
					for (int i = int.Parse(rest); i > 0; i--) Engine.Frame();
					break;
				case "key":
					Input.PressKey(rest);
					Engine.Frame();
					break;
				case "click":
					string[] at = rest.Split(' ');
					Input.Click(float.Parse(at[0]), float.Parse(at[1]));
					Engine.Frame();
					break;
				case "type":
					Input.Type(rest);
					Engine.Frame();
					break;
				case "screen":
					Console.WriteLine("At " + Time.time.ToString("0.00") + " s the screen shows:");
					foreach (DrawnControl c in GUI.drawn) Console.WriteLine("  " + c.ToString().Replace("\n", "\\n"));
					Console.WriteLine("Doctor's blend shapes: " + string.Join(", ", shapeNames.Select((n, i) => n + " " + mesh.GetBlendShapeWeight(i).ToString("0"))));
					break;
				case "":
					break;
				default:
					Console.WriteLine("Commands: frames N, key NAME, click X Y, type TEXT, screen");
					break;
			}
		}
	}
}
