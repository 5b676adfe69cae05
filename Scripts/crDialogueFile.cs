/*
 * The other part of _crDialogue: OpenFile(filename, index) reads a conversation from the text
 * asset of that name under Resources, one statement a line (blank lines and lines that start with
 * # are skipped):
 *   actor <avatar resource> <name>   an actor; the name is the rest of the line
 *   line [<id>]                      a new line; without an id it follows the one before. It
 *                                    speaks as the one before and goes on to id+1 unless told
 *   choice [<id>]                    a new choice line: each row is one option
 *   who <actor index>                who speaks the line
 *   say <text>                       a row of text; "$" alone is a paragraph break
 *   next <id> [<id> ...]             where it goes on to, one id an option; -1 ends
 *   req <+|-> <key> <amount> <id>    + needs the game key, - must not have it; else go to id
 *   key <kind> [<name> [<value>]]    + adds and - subtracts a game key; any other kind reaches the
 *                                    owner as ProcessKeys "kind name value"
 */
using UnityEngine;
using System;
using UnityScript.Lang;

public partial class _crDialogue
{
	virtual public bool OpenFile(String filename, int index)
	{
		ResetDialogue();
		currentLine = null;
		TextAsset asset = (TextAsset)Resources.Load(filename, typeof(TextAsset));
		if (asset == null)
		{
			Debug.LogWarning("No dialogue file " + filename);
			return false;
		}
		foreach (String row in asset.text.Split('\n'))
		{
			String statement = row.Trim();
			int space = statement.IndexOf(' ');
			String word = (space < 0 ? statement : statement.Substring(0, space));
			String rest = (space < 0 ? String.Empty : statement.Substring(space + 1));
			String[] args = rest.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			switch (word)
			{
				case "actor":
					actors.Add(new crActor(rest.Substring(args[0].Length).Trim(), args[0]));
				break;
				case "line":
				case "choice":
					addLine((args.Length > 0 ? int.Parse(args[0]) : (lines.length > 0 ? currentLine.id : -1)), word == "choice");
				break;
				case "who":
					currentLine.who = int.Parse(args[0]);
				break;
				case "say":
					currentLine.line.Add(rest);
				break;
				case "next":
					currentLine.next.Clear();
					foreach (String id in args)
						currentLine.next.Add(int.Parse(id));
				break;
				case "req":
					crDialogueReq r = new crDialogueReq();
					r.kind = args[0];
					r.name = args[1];
					r.value = int.Parse(args[2]);
					r.redir = int.Parse(args[3]);
					currentLine.requirements.Add(r);
				break;
				case "key":
					crDialogueKey k = new crDialogueKey();
					k.kind = args[0];
					k.name = (args.Length > 1 ? args[1] : String.Empty);
					k.value = (args.Length > 2 ? String.Join(" ", args, 2, args.Length-2) : String.Empty);
					currentLine.keys.Add(k);
				break;
			}
		}
		if (lines.length == 0)
		{
			Debug.LogWarning("No lines in dialogue file " + filename);
			return false;
		}
		FileIsLoaded = true;
		if (index == crDialogue.gkContinue)
			Speak();
		else
			Speak(index);
		return true;
	}
}
