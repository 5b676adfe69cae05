/*
 * Drives the doctor dialogue scene through whole sessions and checks what it draws, sends and
 * posts. Each test first writes its dialogue text files and art into the test's Resources folder,
 * then calls Build to assemble the scene and run one frame. ClickOn finds a control by its text
 * among those drawn in the last frame, so a test must run a frame after each change before
 * clicking anything that change shows. The character's Listener records the messages the scripts
 * send to it, and Received reads them back.
 */
using System.Linq;
using CrazyMinnow.SALSA;
using UnityEngine;
using Xunit;

public class EvieTests : Scene
{
	GameObject camera, doctor;
	EvieDialogueStyle_ hud;

	// The Dr Evie scene, set up before it wakes, as the engine loads it.
	void Build(params string[] files)
	{
		// The tests read whether the menu blur is on from the BlurEffect on the main camera.
		camera = Make("Main Camera", new Vector3(), typeof(Camera), typeof(BlurEffect));
		camera.tag = "MainCamera";
		Make("Globals", new Vector3(), typeof(Globals));
		doctor = new GameObject("Doctor");
		// The character stays inactive until every field below is set, so its scripts wake with
		// the files and art already in place.
		doctor.SetActive(false);
		doctor.transform.position = new Vector3(2, 0, 5);
		foreach (System.Type t in new[] { typeof(SkinnedMeshRenderer), typeof(Salsa3D), typeof(EvieDialogueStyle), typeof(EvieDialogueActions), typeof(crActions), typeof(Collider), typeof(Listener) })
			doctor.AddComponent(t);
		Salsa3D salsa = doctor.GetComponent<Salsa3D>();
		// Broadcasting to the character itself lets its Listener record the lip-sync talk messages
		// as well.
		salsa.broadcast = true;
		salsa.broadcastReceivers = new[] { doctor };
		doctor.GetComponent<EvieDialogueActions>().salsa3D = salsa;
		doctor.GetComponent<crActions>().CanSpeakTo = true;
		// hud is the HUD object held by the style component, so every assignment made through it
		// reaches the running scene.
		hud = doctor.GetComponent<EvieDialogueStyle>().DialogueHUD;
		hud.EvieDialogPos = Make("EvieDialogPos", new Vector3(-1, 1, 5)).transform;
		hud.ResponseDialogPos = Make("ResponseDialogPos", new Vector3(-1, -0.5f, 5)).transform;
		hud.textBackground = new Texture2D(4, 4) { name = "bubble" };
		hud.callout_tail = new Texture2D(20, 10) { name = "tail" };
		hud.WINpointer = new Texture2D(4, 4) { name = "win" };
		hud.OSXpointer = new Texture2D(4, 4) { name = "osx" };
		hud.dialogueFiles = files;
		doctor.SetActive(true);
		Frames(1);
	}

	System.Collections.Generic.List<string> Received() { return doctor.GetComponent<Listener>().received; }

	[Fact]
	public void TheFilesRunInOrderThenRestartIsOffered()
	{
		foreach (string n in new[] { "one", "two", "three" })
			Dialogue(n, "actor a Evie", "actor b You", "choice", "who 1", "say Reply " + n, "next -1");
		Build("one", "two", "three");
		ClickOn("Start \nSession");
		Assert.False(camera.GetComponent<BlurEffect>().enabled);
		foreach (string n in new[] { "one", "two", "three" })
		{
			Frames(1);
			ClickOn("Reply " + n);
		}
		Frames(10);
		// The expected messages are the start button's SpeakTo, then one SaveAnswer per answered
		// file in file order, then the restart prompt.
		Assert.Equal(new[] { "SpeakTo False", "SaveAnswer ,0", "SaveAnswer ,0", "SaveAnswer ,0", "ShowRestart" }, Received().Take(5));
		// The test expects the prompt to have been sent exactly twice after the ten extra frames.
		Assert.Equal(2, Received().Count(r => r == "ShowRestart"));
		Assert.Contains("Restart \nSession", Drawn("Button"));
		Assert.True(camera.GetComponent<BlurEffect>().enabled);
		ClickOn("Restart \nSession");
		Frames(1);
		// Restarting goes back to the first file, not to where the session ended.
		Assert.Contains("Reply one", Drawn("Button"));
	}

	[Fact]
	public void FormsShowAGridOrCheckboxesAboveTheReplies()
	{
		// The chart image that the last form page shows, 300 by 280.
		Png("stoolchart", 300, 280);
		Dialogue("form", "actor a Evie", "actor b You",
			"choice 1", "who 1", "say Next", "say Skip", "key showquestion 2", "next 2 2",
			"choice 2", "who 1", "say Next", "key showcheckbox treatment", "next 3",
			"choice 3", "who 1", "say Done", "key showcheckbox chart", "next -1");
		Build("form");
		doctor.SendMessage("SpeakTo");
		Frames(1);
		// The first page draws four controls whose kind starts with "Grid".
		Assert.Equal(4, GUI.drawn.Count(c => c.kind.StartsWith("Grid")));
		Assert.Equal(new Rect(525.3f, 427.4f, 585, 30), Control("Less than once a week").rect, new RectNear());
		ClickOn("Once to three days per week");
		Frames(1);
		Assert.Equal("Once to three days per week", GUI.drawn.Single(c => c.kind == "Grid selected").text);
		// The replies start 165 below the grid row at y 427.4 and stack with a gap of 5, so Skip's
		// y is Next's y plus its height plus 5.
		Assert.Equal(427.4f + 165, Control("Next").rect.y, 1);
		Assert.Equal(Control("Next").rect.y + Control("Next").rect.height + 5, Control("Skip").rect.y, 1);
		Assert.Null(Cursor.texture);
		Rect next = Control("Next").rect;
		// Input.mousePosition counts y from the bottom while GUI rects count it from the top, so a
		// point 5 inside Next's top-left corner has y equal to Screen.height minus rect y minus 5.
		Input.mousePosition = new Vector3(next.x + 5, Screen.height - next.y - 5, 0);
		Frames(1);
		// Hovering over a reply swaps in the pointer cursor texture, which is null while no reply
		// is under the mouse.
		Assert.Equal("win", Cursor.texture.name);
		ClickOn("Next");
		Frames(1);
		Assert.Equal(8, Drawn("Toggle off").Count);
		ClickOn("I have tried bedwetting alarm training (bell and pad alarm on the bed, or body worn alarms in their pants/pull ups)");
		Frames(1);
		// There is one entry per checkbox in drawn order, and clicking the third sets only index
		// 2.
		Assert.Equal(new[] { false, false, true, false, false, false, false, false }, hud.checkboxAnswers);
		ClickOn("Next");
		Frames(1);
		Assert.Contains("stoolchart", Drawn("Label"));
		Assert.Equal(7, Drawn("Toggle off").Count);
		// Each of the two Next clicks saves one answer.
		Assert.Equal(new[] { "SaveAnswer ,0", "SaveAnswer ,0" }, Received().Where(r => r.StartsWith("Save")));
	}

	[Fact]
	public void TheSpokenClipBringsTheRepliesAndAClickedReplyIsPosted()
	{
		// A half-amplitude tone lasting 0.3 s, the clip that the key "play_audio intro 1" names.
		Wav.Write(System.IO.Path.Combine(Resources.folder, "audio_files/intro/intro1.wav"), 0.5f, 0.3f);
		Dialogue("visit", "actor a Evie", "actor b You",
			"line 0", "say Hello, I am Dr Evie.", "key play_audio intro 1", "key display_next audio",
			"choice 1", "who 1", "say Yes", "say No", "next -1 -1");
		Build("visit");
		ClickOn("Start \nSession");
		Assert.True(doctor.GetComponent<AudioSource>().isPlaying);
		Frames(1);
		Assert.Equal(new Rect(515.3f, 235.3f, 505, 55), Control("bubble").rect, new RectNear());
		Assert.Equal("Hello, I am Dr Evie.\n", Drawn("Label").Single());
		// With "display_next audio" the return key does not advance, so the same line stays on
		// screen while the clip plays.
		Input.PressKey("return");
		Frames(10);
		Assert.Equal("Hello, I am Dr Evie.\n", Drawn("Label").Single());
		// Blend shape 1 above zero shows that the lip sync moves the mouth while the clip plays.
		Assert.True(doctor.GetComponent<SkinnedMeshRenderer>().GetBlendShapeWeight(1) > 0);
		Frames(10);
		Assert.False(doctor.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(new[] { "Yes", "No" }, Drawn("Button"));
		ClickOn("No");
		// Clicking No, the second reply, posts question intro_1 with answer index 1.
		Assert.Equal(new[] { "https://survey.example/vworlds/DrEvie/eADVICE_functions.php", "questionID=intro_1", "answerID=1" }, WWW.requests.Single());
		Assert.Contains("ShowRestart", Received());
	}
}

/// <summary>
/// Lets Assert.Equal compare computed rects: x and y may differ by less than 0.1, while width and
/// height must match exactly.
/// </summary>
public class RectNear : System.Collections.Generic.IEqualityComparer<Rect>
{
	public bool Equals(Rect a, Rect b) { return System.Math.Abs(a.x - b.x) < 0.1 && System.Math.Abs(a.y - b.y) < 0.1 && a.width == b.width && a.height == b.height; }
	/// <summary>
	/// A constant hash sends every pair on to Equals, which a tolerance comparison needs because
	/// rects that are near each other could otherwise hash apart.
	/// </summary>
	public int GetHashCode(Rect r) { return 0; }
}
