using System.Linq;
using UnityEngine;
using Xunit;

public class DialogueStyleTests : Scene
{
	public DialogueStyleTests()
	{
		Png("avatars/pete"); Png("avatars/lord");
		Dialogue("talk", "actor avatars/pete Peasant Pete", "actor avatars/lord Lord Ash",
			"line 0", "say I till the fields", "line 1", "who 1", "say Carry on",
			"choice 2", "who 0", "say Yes, my lord", "say No", "next 3 4", "line 3", "say Good", "next -1", "line 4", "say Bad", "next -1");
		Make("Globals", new Vector3(), typeof(Globals));
	}

	/// <summary>
	/// Takes the last texture drawn with that name, so one drawn several times reports its latest
	/// position.
	/// </summary>
	static Rect Avatar(string name) { return GUI.drawn.Last(c => c.text == name).rect; }

	[Fact]
	public void Style1SlidesThePeasantInFromTheLeftAndOthersFromTheRight()
	{
		GameObject npc = Make("Npc", new Vector3(), typeof(Type1Actions), typeof(DialogueType1));
		DialogueType1 dlg = npc.GetComponent<DialogueType1>();
		dlg.DialogueHUD.FileName = "talk";
		dlg.DialogueHUD.textBackground = new Texture2D(4, 4) { name = "box" };
		Frames(1);
		npc.SendMessage("SpeakTo");
		Frames(1);
		// The slide takes many frames: right after SpeakTo the peasant is still off the left edge
		// and the box low at y 715.
		Assert.InRange(Avatar("pete").x, -500, -1);
		Assert.Equal(715, Avatar("box").y);
		Frames(40);
		Assert.InRange(Avatar("pete").x, 0, 15);
		Assert.Equal(570, Avatar("box").y);
		Assert.Equal("I till the fields\n", Drawn("Label").Single());
		Input.PressKey("return");
		Frames(1);
		// Actor 1 is not the peasant, so it enters from the right side instead.
		Assert.InRange(Avatar("lord").x, 781, 1280);
		Frames(40);
		Assert.InRange(Avatar("lord").x, 765, 780);
		Assert.DoesNotContain("pete", Drawn("Texture"));
		Input.Click(0, 0);
		Frames(1);
		Assert.Equal(new[] { "0", "Yes, my lord", "1", "No" }, Drawn("Button"));
		ClickOn("1");
		Frames(1);
		Assert.Equal("Bad\n", Drawn("Label").Single());
		Input.PressKey("return");
		Frames(1);
		// Return on a line with next -1 ends the dialogue, which disables the component and clears
		// the text.
		Assert.False(dlg.enabled);
		Assert.Empty(Drawn("Label"));
	}

	[Fact]
	public void Style2ShowsTheLineAndChoicesInTheLowerRightBox()
	{
		GameObject npc = Make("Npc", new Vector3(), typeof(Type2Actions), typeof(DialogueType2));
		DisplayType2_ hud = npc.GetComponent<DialogueType2>().DialogueHUD;
		hud.FileName = "talk";
		hud.textBackground = new Texture2D(4, 4) { name = "box" };
		hud.highlightBar = new Texture2D(4, 4) { name = "bar" };
		Frames(1);
		npc.SendMessage("SpeakTo");
		Frames(1);
		// Both the box and the speaker's avatar beside it end at y 715.
		Assert.Equal(new Rect(480, 565, 610, 150), Avatar("box"));
		Assert.Equal(new Rect(1095, 535, 180, 180), Avatar("pete"));
		Assert.Equal("I till the fields\n", Drawn("Label").Single());
		Input.PressKey("return"); Frames(1);
		Input.PressKey("return"); Frames(1);
		Assert.Equal(new[] { "0", "Yes, my lord", "1", "No" }, Drawn("Button"));
		Assert.Equal(580, Avatar("bar").y);
		Input.PressKey("down"); Frames(1);
		Assert.Equal(607, Avatar("bar").y);
		Input.PressKey("up"); Frames(1);
		Input.PressKey("return"); Frames(1);
		Assert.Equal("Good\n", Drawn("Label").Single());
	}

	[Fact]
	public void Style3KeepsTheFirstLineAfterTheOpeningClick()
	{
		GameObject cam = Make("Main Camera", new Vector3(), typeof(Camera));
		cam.tag = "MainCamera";
		GameObject npc = Make("Npc", new Vector3(2, 0, 5), typeof(Collider), typeof(SkinnedMeshRenderer), typeof(crActions), typeof(Type3Actions), typeof(DialogueType3));
		npc.GetComponent<crActions>().CanSpeakTo = true;
		DisplayType3_ hud = npc.GetComponent<DialogueType3>().DialogueHUD;
		hud.FileName = "talk";
		hud.textBGBottom = new Texture2D(4, 4) { name = "box" };
		hud.textBGTop = new Texture2D(4, 4) { name = "top" };
		Frames(1);
		// The click lands on the npc's screen point, as in the session test, and opens the
		// dialogue.
		Input.Click(889, 360);
		Frames(1);
		Assert.Equal("I till the fields\n", Drawn("Label").Single());
		// The first line is drawn on the 320-high top background; later lines use the 150-high
		// bottom box at the same x and width.
		Assert.Equal(new Rect(480, 395, 610, 320), Avatar("top"));
		Input.Click(100, 100); Frames(1);
		Assert.Equal(new Rect(480, 565, 610, 150), Avatar("box"));
		Input.Click(100, 100); Frames(1);
		ClickOn("No");
		Assert.Equal(1, hud.GetSelectionIndex());
		ClickOn("No");
		Frames(1);
		Assert.Equal("Bad\n", Drawn("Label").Single());
		Input.Click(100, 100); Frames(1);
		crActions actions = npc.GetComponent<crActions>();
		actions.CanSpeakTo = false;
		actions.CanInteractWith = true;
		actions.UpdateState();
		Input.Click(889, 360);
		Frames(1);
		Assert.Equal("I till the fields\n", Drawn("Label").Single());
	}

	[Fact]
	public void CollectingHidesTheItemAndFillsTheInventory()
	{
		Dialogue("book", "actor a Book", "line 0", "say An old notebook", "next -1",
			"line 3", "say You take the notes", "key collect ecologist bookCharlieNotes", "next -1");
		PlayerPrefs.SetString("current_user", "amy");
		GameObject player = Make("Player", new Vector3(), typeof(trackUser));
		player.tag = "Player";
		GameObject item = Make("Notes", new Vector3(), typeof(SkinnedMeshRenderer), typeof(crActions), typeof(DialogueType3), typeof(collectActions));
		item.GetComponent<DialogueType3>().DialogueHUD.FileName = "book";
		item.GetComponent<collectActions>().interactIndex = 3;
		crActions actions = item.GetComponent<crActions>();
		actions.CanInvestigate = actions.CanInteractWith = true;
		Frames(60);
		actions.PerformAction(1);
		Frames(1);
		Assert.Equal("An old notebook\n", Drawn("Label").Single());
		Assert.True(item.renderer.enabled);
		actions.PerformAction(2);
		// Read before the frame runs; the inventory entry must carry this same time.
		float when = Time.time;
		Frames(1);
		Assert.Equal("You take the notes\n", Drawn("Label").Single());
		Assert.False(item.renderer.enabled);
		// The collect key is stored per user, as amy-ecologist_notes, and adds a time and name
		// entry to the player's inventory.
		Assert.Equal(1, PlayerPrefs.GetInt("amy-ecologist_notes"));
		UnityScript.Lang.Array entry = (UnityScript.Lang.Array)player.GetComponent<trackUser>().inventory_items[0];
		Assert.Equal(new object[] { when, "ecologist notes" }, entry.ToArray());
		// finish closes the dialogue and returns the game to playing.
		item.GetComponent<collectActions>().finish();
		Frames(1);
		Assert.False(item.GetComponent<DialogueType3>().enabled);
		Assert.Equal(ePlaymode.Playing, Globals.playMode);
	}
}
