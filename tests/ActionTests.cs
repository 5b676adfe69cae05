/*
 * Runs scenes frame by frame and checks the action scripts from the outside: which item the
 * player's HUD acts on and which glyphs it draws, the messages each item's Listener records, the
 * start and restart session buttons with the camera blur, and what the web script requests and
 * shows. Mouse and key input are set between frames, and results are read back from what was
 * drawn.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ActionTests : Scene
{
	static Texture2D[] Glyphs(string state)
	{
		// Each glyph is named after its action and state, so the drawn buttons read as look-on or
		// touch-off in the assertions.
		return new[] { "look", "touch", "talk" }.Select(n => new Texture2D(4, 4) { name = n + "-" + state }).ToArray();
	}

	static Listener Item(string name, Vector3 position, bool look, bool touch, bool talk)
	{
		// The three flags decide which of look, touch and talk the item offers, and the Listener
		// records the messages the item receives.
		GameObject item = Make(name, position, typeof(Collider), typeof(SkinnedMeshRenderer), typeof(crActions), typeof(Listener));
		crActions a = item.GetComponent<crActions>();
		a.CanInvestigate = look; a.CanInteractWith = touch; a.CanSpeakTo = talk;
		return item.GetComponent<Listener>();
	}

	[Fact]
	public void ThePlayerSelectsTheItemInViewAndTheHudActsOnIt()
	{
		GameObject player = Make("Player", new Vector3(), typeof(ActionsHUD), typeof(crPlayer));
		ActionsHUD hud = player.GetComponent<ActionsHUD>();
		hud.area = new Rect(10, 10, 200, 200);
		hud.ActiveGlyphs = Glyphs("on");
		hud.InactiveGlyphs = Glyphs("off");
		// Of the three items only the chest gets messages below: the far chest lies further along
		// z and the rock sits behind the player at z -1.
		Listener far = Item("Far chest", new Vector3(0, 0, 1.4f), false, true, false);
		Listener chest = Item("Chest", new Vector3(0.3f, 0, 1), true, false, true);
		Listener behind = Item("Rock", new Vector3(0, 0, -1), true, true, true);
		Frames(3);
		Assert.Equal(5, hud.State);
		Assert.Equal(new[] { "SpeakTo False" }, chest.received);
		// The glyph states follow the chest's flags: look and talk on, touch off.
		Assert.Equal(new[] { "look-on", "touch-off", "talk-on" }, Drawn("Button").Take(3));
		Rect look = Control("look-on").rect;
		// GUI rects count y down from the top while the mouse counts up from the bottom, so y is
		// flipped; 5 pixels in from the corner lands inside the look button.
		Input.mousePosition = new Vector3(look.x + 5, Screen.height - look.y - 5, 0);
		Frames(1);
		Assert.Contains("Look at", Drawn("Label"));
		ClickOn("talk-on");
		foreach (string key in new[] { "j", "i", "l", "k" })
		{
			Input.PressKey(key);
			Frames(1);
		}
		Assert.Equal(new[] { "SpeakTo False", "SpeakTo False", "Investigate False", "SpeakTo False" }, chest.received);
		Assert.Empty(far.received);
		Assert.Empty(behind.received);
	}

	[Fact]
	public void StartSessionClicksAndRestart()
	{
		GameObject cam = Make("Main Camera", new Vector3(), typeof(Camera), typeof(BlurEffect));
		cam.tag = "MainCamera";
		Listener doctor = Item("Doctor", new Vector3(2, 0, 5), false, true, true);
		crActions actions = doctor.GetComponent<crActions>();
		Frames(1);
		Assert.True(actions.HasAction(eAvailableActions.Interact));
		Assert.False(actions.HasAction(eAvailableActions.Look));
		ClickOn("Start \nSession");
		Assert.False(cam.GetComponent<BlurEffect>().enabled);
		Assert.Equal(new[] { "SpeakTo False" }, doctor.received);
		// For a 1280 by 720 screen the stub camera's focal length is 360 / tan 30° ≈ 623.5, so the
		// doctor at (2, 0, 5) projects to x = 640 + 623.5 × 2 / 5 ≈ 889, y = 360, and the click
		// lands on it.
		Input.Click(889, 360);
		Frames(1);
		Assert.Equal(new[] { "SpeakTo False", "Interact True", "SpeakTo True" }, doctor.received);
		Assert.DoesNotContain("Start \nSession", Drawn("Button"));
		// With its renderer hidden, the doctor gets only one more message from the next click,
		// SpeakTo True, and no Interact.
		doctor.gameObject.renderer.enabled = false;
		Input.Click(889, 360);
		Frames(1);
		Assert.Equal("SpeakTo True", doctor.received.Last());
		Assert.Equal(4, doctor.received.Count);
		// ShowRestart brings back the restart button and the blur that starting the session turned
		// off.
		doctor.gameObject.BroadcastMessage("ShowRestart");
		Frames(1);
		Assert.Contains("Restart \nSession", Drawn("Button"));
		Assert.True(cam.GetComponent<BlurEffect>().enabled);
	}

	[Fact]
	public void GetStuffShowsWhatTheServerAnswers()
	{
		Write(System.IO.Path.Combine(WWW.folder, "game/relative_path_file.php"), "Fibre is in bread");
		getjsp jsp = Make("Web", new Vector3(), typeof(getjsp)).GetComponent<getjsp>();
		Frames(1);
		Assert.Equal("OK", Drawn("Label").Single());
		ClickOn("Get stuff");
		Frames(1);
		Assert.Equal("Fibre is in bread", Drawn("Label").Single());
		Assert.Equal("http://localhost/game//relative_path_file.php", WWW.requests.Single().Single());
		// StartCoroutine runs Save_Answer up to its first yield at once, so the request is
		// recorded without a frame; each request is its URL followed by its form fields.
		jsp.StartCoroutine(jsp.Save_Answer(3, 1));
		Assert.Equal(new[] { "portal.example/vworlds/DrEvie/eADVICE_functions.php?SES_ID=10", "questionID=3", "answerID=1" }, WWW.requests.Last());
	}
}
