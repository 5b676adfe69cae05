/*
 * Exercises DisplayType2_ directly, with no frames: each test writes a dialogue file, opens it
 * with Open and steps through it with Speak and the option calls. It covers paging of long lines,
 * choice branches, req lines that redirect on crGameKeys, key lines that change those keys or
 * reach the owner as ProcessKeys messages, and files that load nothing. xUnit builds a new
 * instance for each test, so keys and owner start fresh every time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DialogueTests : Scene
{
	crGameKeys keys = new crGameKeys();
	GameObject owner = Make("Owner", new Vector3(), typeof(Listener));

	DisplayType2_ Open(string name, int index = -3)
	{
		DisplayType2_ d = new DisplayType2_ { FileName = name, parent = owner };
		d.AssignGameKeys(keys);
		Assert.True(d.OpenFile(index));
		return d;
	}

	[Fact]
	public void PagesOfTwentyRowsThenTheNextSpeakerThenTheEnd()
	{
		List<string> file = new List<string> { "actor avatars/ann Ann Lee", "actor avatars/bob Bob", "line", "say Hello there", "say $" };
		// Rows 2 to 24 overflow the first page, which ends at row 19; the next Speak shows rows 20
		// to 24 before moving on.
		for (int i = 2; i < 25; i++) file.Add("say row " + i);
		file.AddRange(new[] { "line", "who 1", "say Bye", "next -1" });
		Dialogue("talk", file.ToArray());
		DisplayType2_ d = Open("talk");
		Assert.False(d.HasEnded());
		Assert.Equal("Ann Lee", d.whoIsSpeakingName());
		Assert.StartsWith("Hello there\n\n\nrow 2\n", d.currentText());
		Assert.EndsWith("row 19\n", d.currentText());
		d.Speak();
		Assert.Equal("row 20\nrow 21\nrow 22\nrow 23\nrow 24\n", d.GetFormattedText());
		d.Speak();
		Assert.Equal("Bob", d.whoIsSpeakingName());
		// The second unnumbered line gets id 1.
		Assert.Equal(1, d.GetCurrentLine().id);
		Assert.Equal("Bye\n", d.currentText());
		d.Speak();
		Assert.True(d.HasEnded());
	}

	[Fact]
	public void AChoiceGoesWhereTheChosenOptionPoints()
	{
		Dialogue("pick", "actor a Ann", "choice 0", "say Red", "say Blue", "say Green", "next 1 2 -1",
			"line 1", "say You chose red", "next -1", "line 2", "say You chose blue", "next -1");
		DisplayType2_ d = Open("pick");
		Assert.True(d.currentIsChoice());
		Assert.Equal(new[] { "Red", "Blue", "Green" }, d.GetUnformattedText().Take(3));
		// Three nexts from option 0 stop at option 2 and one previous gives 1, so the selection
		// does not wrap past the last of the three options.
		d.OptionNext(); d.OptionNext(); d.OptionNext();
		d.OptionPrevious();
		Assert.Equal(1, d.GetSelectionIndex());
		d.Speak();
		Assert.Equal("You chose blue\n", d.currentText());
		d.Speak();
		Assert.True(d.HasEnded());

		d = Open("pick");
		// Option 2 points to -1, so Speak ends the dialogue.
		d.OptionSelect(2);
		d.Speak();
		Assert.True(d.HasEnded());
	}

	[Fact]
	public void RequirementsRedirectOnTheGameKeys()
	{
		Dialogue("gate", "actor a Ann", "line 0", "req + pass 2 5", "req - banned 1 6", "say Come in", "next -1",
			"line 5", "say You need a pass", "next -1", "line 6", "say Go away", "next -1");
		Assert.Equal("You need a pass\n", Open("gate").currentText());
		keys.add("pass", 2);
		Assert.Equal("Come in\n", Open("gate").currentText());
		keys.add("banned", 1);
		Assert.Equal("Go away\n", Open("gate").currentText());
		Assert.Equal("You need a pass\n", Open("gate", 5).currentText());
	}

	[Fact]
	public void KeysChangeTheGameKeysOrReachTheOwner()
	{
		// The + and - lines take gold from 5 to 3; other key lines reach the owner as ProcessKeys
		// with the rest of the line, and the two-word one gets a trailing space.
		Dialogue("gift", "actor a Ann", "line", "key + gold 5", "key - gold 2", "key play_audio intro 1", "key talked alan", "say Here");
		Open("gift");
		Assert.True(keys.doesHave("gold", 3));
		Assert.True(keys.doesNotHave("gold", 4));
		Assert.Equal(new[] { "ProcessKeys play_audio intro 1", "ProcessKeys talked alan " }, owner.GetComponent<Listener>().received);
	}

	[Fact]
	public void AMissingOrEmptyFileLoadsNothing()
	{
		// The empty file holds only a comment and an actor, with no line.
		Dialogue("empty", "# nothing here", "actor a Ann");
		foreach (string name in new[] { "nowhere", "empty" })
		{
			DisplayType2_ d = new DisplayType2_ { FileName = name };
			Assert.False(d.OpenFile());
			Assert.False(_crDialogue.FileIsLoaded);
			Assert.True(d.HasEnded());
		}
		// Each of the two failed loads logs its own warning.
		Assert.Equal(2, Debug.logged.Count(l => l.StartsWith("Warning: No")));
	}
}
