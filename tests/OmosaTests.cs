using System.Linq;
using UnityEngine;
using Xunit;

public class OmosaTests : Scene
{
	GameObject alan, gui, walker;
	Omosa_teldaza_dialogue dlg;

	public OmosaTests()
	{
		// PlayerPrefs keys that belong to the user, such as the condition and the start time, are
		// read under this name.
		PlayerPrefs.SetString("current_user", "amy");
		gui = Make("GUI", new Vector3(), typeof(taskList));
		walker = Make("FirstPersonController", new Vector3(), typeof(FPSWalker));
		Make("Yana", new Vector3(9, 0, 0));
		Make("AlanPos1", new Vector3(3, 0, 4));
		Make("villageBlock", new Vector3());
		Make("Globals", new Vector3(), typeof(Globals));
		alan = new GameObject("Alan");
		alan.SetActive(false);
		foreach (System.Type t in new[] { typeof(Omosa_teldaza_dialogue), typeof(OmosaTeldazaActions), typeof(Alan_animation), typeof(crActions) })
			alan.AddComponent(t);
		alan.GetComponent<crActions>().CanSpeakTo = true;
		dlg = alan.GetComponent<Omosa_teldaza_dialogue>();
		dlg.DialogueHUD.textBGBottom = new Texture2D(4, 4) { name = "box" };
		alan.SetActive(true);
		Frames(1);
	}

	[Fact]
	public void QuestionModeOpensTheUsersConditionFile()
	{
		dlg.DialogueHUD.questionAnswer = true;
		// With no condition file set for the user, the dialogue turns itself off and play mode
		// stays Playing.
		alan.GetComponent<crActions>().PerformAction(4);
		Assert.False(dlg.enabled);
		Assert.Equal(ePlaymode.Playing, Globals.playMode);

		Png("avatars/typist");
		Dialogue("cond1", "actor a Alan", "actor b You", "actor avatars/typist Typist",
			"line 0", "who 1", "say Read this first", "line 1", "who 0", "say What did you see?", "next -1");
		// This PlayerPrefs value names the dialogue file that question mode opens.
		PlayerPrefs.SetString("amy_condition", "cond1");
		alan.GetComponent<crActions>().PerformAction(4);
		Frames(1);
		Assert.Equal(new Rect(335, 370, 610, 150), Control("box").rect);
		Input.PressKey("return");
		Frames(1);
		ClickOn("Read this first\n");
		Frames(1);
		// On a typed-answer line the prompt label shows and the third actor's avatar is drawn at
		// (180, 525).
		Assert.Equal(new[] { "Type answer below" }, Drawn("Label"));
		Assert.Equal(new Rect(180, 525, 150, 150), Control("typist").rect);
		ClickOn("What did you see?\n");
		Frames(1);
		Assert.Contains("What did you see?\n", Drawn("Button"));
	}

	[Fact]
	public void KeysDriveTasksWalkingTheAnswerBoxAndTheLab()
	{
		Dialogue("alan", "actor a Alan", "actor b You",
			"line 0", "say Welcome to Omosa.", "key startconvo", "key talked alan", "key move_once",
			"line 1", "who 1", "say What do you think?", "key textbox q1",
			"line 2", "say Off to the lab.", "key endconvo", "key goto lab", "next -1");
		PlayerPrefs.SetString("amy_condition", "c2");
		dlg.DialogueHUD.FileName = "alan";
		alan.GetComponent<crActions>().PerformAction(4);
		// startconvo stops the walker and the task list's exit, and endconvo turns both back on.
		Assert.False(walker.GetComponent<FPSWalker>().enabled);
		Assert.False(gui.GetComponent<taskList>().exit_enabled);
		// talked stores 1 under the task name joined with the user name.
		Assert.Equal(1, PlayerPrefs.GetInt("Talk to Alan : amy"));
		// Talking to the character adds the next task, aimed at the marker object.
		Assert.Equal("Talk to woman at village entrance", gui.GetComponent<taskList>().taskNames.Single());
		Assert.Same(GameObject.Find("Yana").transform, gui.GetComponent<taskList>().taskTargets.Single());
		// Within 130 frames move_once moves the character to its first marker and removes the
		// village block, and the text box then sits lower, at y 565.
		Frames(130);
		Assert.Null(GameObject.Find("villageBlock"));
		Assert.Equal(new Vector3(3, 0, 4), alan.transform.position);
		Assert.Equal(new Rect(510, 565, 610, 150), Control("box").rect);
		Input.PressKey("return");
		Frames(1);
		// textbox shows a text area for the answer, and OK posts the question, answer, user and
		// condition.
		Input.Type("Trees");
		Frames(1);
		Assert.Equal("Trees", Drawn("TextArea").Single());
		ClickOn("OK");
		Assert.Equal(new[] { "http://vworlds.example/SMR/OmosaTeldaza.php", "question=q1", "answer=Trees", "username=amy", "condition=c2" }, WWW.requests.Single());
		Assert.True(walker.GetComponent<FPSWalker>().enabled);
		Assert.True(gui.GetComponent<taskList>().exit_enabled);
		Frames(240);
		// goto loads its level after a delay: not yet at 240 frames, but done by 260.
		Assert.Empty(Application.loadedLevels);
		Frames(20);
		Assert.Equal("research_lab", Application.loadedLevels.Single());
	}

	[Fact]
	public void LabKeysPostAndTheNamedCharacterWalksThePath()
	{
		GameObject village = Make("Village", new Vector3(20, 0, 0));
		GameObject jennifer = Make("Jennifer", new Vector3(21, 0, 0));
		jennifer.transform.parent = village.transform;
		// A second object with the same name lies outside the village, and the task must target
		// the one inside it.
		Make("Jennifer", new Vector3(-5, 0, 0));
		Make("lappy", new Vector3());
		GameObject elder = Make("Omeweye", new Vector3());
		elder.transform.parent = village.transform;
		GameObject hunter = Make("Hunter", new Vector3(), typeof(Alan_animation));
		Make("AlanPos2", new Vector3(0, 0, 2)); Make("AlanPos3", new Vector3(2, 0, 2));
		PlayerPrefs.SetString("amy_starttime", "09:30");
		Dialogue("lab", "actor a Alan", "line", "key start_lab", "key end_lab", "key control Condition5", "key talked hunter", "key talked jennifer", "key move_path Hunter", "say Into the lab");
		dlg.DialogueHUD.FileName = "lab";
		alan.GetComponent<crActions>().PerformAction(4);
		Assert.Equal(1, PlayerPrefs.GetInt("Talk to Alan in the research lab : amy"));
		// start_lab posts the user and start time first, and control posts its condition with
		// answer N/A next.
		Assert.Equal(new[] { "http://vworlds.example/SMR/OmosaTeldaza.php?send_email=1", "username=amy", "starttime=09:30" }, WWW.requests[0]);
		Assert.Equal(new[] { "question=Condition5", "answer=N/A" }, WWW.requests[1].Skip(1).Take(2));
		Assert.Equal(new[] { "Talk to your colleague Jennifer", "Watch the video on Jennifer's laptop", "Talk to the village elder" }, gui.GetComponent<taskList>().taskNames);
		Assert.Same(jennifer.transform, gui.GetComponent<taskList>().taskTargets[0]);
		Assert.Same(elder.transform, gui.GetComponent<taskList>().taskTargets[2]);
		Frames(59);
		// move_path sends the named character along the markers: after 59 frames it is on its way
		// from the second marker at (0,0,2) to the third, and it reaches the third by 109 frames.
		Assert.Equal(new Vector3(0.4f, 0, 2), hunter.transform.position);
		Frames(50);
		Assert.Equal(new Vector3(2, 0, 2), hunter.transform.position);
	}
}
