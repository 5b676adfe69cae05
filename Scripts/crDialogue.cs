/*
 * Holds a branching conversation as numbered lines and steps through it one page of text at a
 * time. addLine builds the line list. Speak moves to a line, checks its requirements against a
 * crGameKeys set, applies its key actions and copies up to maxLinesToShow text entries into
 * linesToShow. The getters expose that page, the options and the speaker. The lines, actors,
 * current line, selection and paging counters are static, so every _crDialogue instance shares one
 * conversation while keeping its own page buffer.
 */
using UnityEngine;
using System;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[Serializable()]
public partial class _crDialogue 
{ 
	private string formattedText;
	private string[] linesToShow;
	
	[NonSerialized] static public bool FileIsLoaded;
	/// <summary>
	/// Page size; the constructor sizes each instance's buffer from it, so changing it later leaves
	/// existing buffers as they are.
	/// </summary>
	[NonSerialized] static public int maxLinesToShow = 20;
    [NonSerialized] static public int lastIdCreated = -1;
    [NonSerialized] static public Array lines = new Array();
	[NonSerialized] static public Array actors = new Array();
	[NonSerialized] static public int lastActorToSpeak = -1;
	[NonSerialized] static public bool mustProcessReq = false;
	[NonSerialized] static public int currentlySpeakingLine = -1;
	[NonSerialized] static public int selection = -1;
	[NonSerialized] static public crDialogueLine currentLine;
	[NonSerialized] static public int startAtIncrement = -1;
	[NonSerialized] static public Texture2D[] avatarImages;
	
	public crGameKeys gameKeysInUse;
	public GameObject parent;
	public String FileName;
	
	public _crDialogue() { linesToShow = new string[maxLinesToShow]; } 
	
	virtual public bool fileIsLoaded() { return FileIsLoaded; }
	virtual public string[] GetUnformattedText() { return linesToShow; }
	public virtual String GetFormattedText() { if (currentIsChoice()) {return ""; } else { return formattedText; } }	
	public virtual int GetSelectionIndex() { return selection; }
	public virtual crDialogueLine GetCurrentLine() { return currentLine; }
	
	public virtual void ResetDialogue()
	{
		EndDialogue();
		FileIsLoaded = false;
		destroy();
	}
	
	public virtual void addLine(int id, bool multiChoice)
	{
		if (lines.length > 0)
		{
			lastActorToSpeak = currentLine.who;
        	lastIdCreated = currentLine.id;
		}
		else
		{
			lastActorToSpeak = 0;
			lastIdCreated = -1;
		}
		if (id == lastIdCreated)
        	id = lastIdCreated+1;
        currentLine = new crDialogueLine();
        currentLine.who = lastActorToSpeak;
        currentLine.id = id;
        currentLine.isChoice = multiChoice;
        currentLine.next.Add(id+1);
        lines.Add(currentLine);				
	}
	
	public virtual bool HasEnded()
	{		
		return currentlySpeakingLine == crDialogue.gkNone;
	}
	
	public virtual int IDOfNextLine()
	{
		return RuntimeServices.UnboxInt32(currentLine.next[0]);
	}
	
	public virtual Texture2D whoIsSpeakingAvatar()
	{
		crActor who = (crActor)actors[currentLine.who];
		return who.getAvatar();
	}
	
	public virtual Texture2D getAvatar(System.Object index)
	{
		crActor who = (crActor)actors[RuntimeServices.UnboxInt32(index)];
		return who.getAvatar();
	}
	
	public virtual int whoIsSpeakingID() { return currentLine.who; }
	
	/// <summary>
	/// A nonzero index names a position in lines, not a line id. Zero means the current line, which
	/// is what the no-argument overload asks for.
	/// </summary>
	public virtual string whoIsSpeakingName(System.Object index)
	{
		crActor who = null;
		if (RuntimeServices.ToBool(index))
		{
			crDialogueLine thisLine = (crDialogueLine)lines[RuntimeServices.UnboxInt32(index)];
			who = (crActor)actors[thisLine.who];
		}
		else
		{
			who = (crActor)actors[currentLine.who];
		}
		return who.getPlayer();
	}
	
	public virtual string whoIsSpeakingName()
	{	
		return whoIsSpeakingName(0);
	}
	
	virtual public void AssignGameKeys(crGameKeys name)
	{
		Boo.Lang.Builtins.print("assigning game keys");		
		gameKeysInUse = name;
	}
	
	virtual public void EndDialogue() { currentlySpeakingLine = crDialogue.gkNone; }
	
	virtual public crDialogueLine find(int id)
	{
		foreach (crDialogueLine l in lines)
		{
			if (l.id == id)
				return l;
		}
		return (crDialogueLine)lines[0];
	}
	
	/// <summary>
	/// Out-of-range values leave selection as it was and return false; OptionPrevious and
	/// OptionNext keep it between 0 and the option count less one.
	/// </summary>
	virtual public bool OptionSelect(int val)
	{
		if (currentLine.line.length <= val)
			return false;
		else
			selection = val;
		return true;
	}

	virtual public void OptionPrevious()
	{
		if (selection > 0)
			selection--;
	}

	virtual public void OptionNext()
	{
		if (selection < currentLine.line.length-1)
			selection++;
	}
	
	virtual public int ScanForId(int id)
	{
		int i = 0;
		foreach (crDialogueLine l in lines) 
		{
			if (l.id == id)
				return i;
			i++;
		}
		return crDialogue.gkNone;
	}
	
	/// <summary>
	/// A "$" entry becomes a paragraph break and blank entries are skipped; returns null when no
	/// entry adds text.
	/// </summary>
	virtual public string currentText() 
	{
		String fullTxt = null;
		foreach (String s in linesToShow)
		{
			if (s == "$")
				fullTxt += "\n\n";
			else if (!String.IsNullOrEmpty(s))
				fullTxt += s+"\n";
		}
		return fullTxt;
	}
	
	virtual public string GetConcatenatedText(string separator) 
	{
		String fullTxt = null;
		foreach (String s in linesToShow)
		{
			fullTxt += s+separator;
		}
		return fullTxt;
	}
	
	virtual public string currentOptions(int x) { if (x >= maxLinesToShow) { return linesToShow[0]; } else { return linesToShow[x]; } }
	virtual public Array currentRequirements() { return currentLine.requirements; }
	virtual public Array currentRedirects() { return currentLine.next; }
	virtual public Array currentKeys() { return currentLine.keys; }
	virtual public bool currentIsChoice() { return currentLine.isChoice; }
	virtual public int currentOptionCount() { return currentLine.line.length; }
	
	virtual public void destroy()
	{
		lines.Clear();
		actors.Clear();
	}
	
	virtual public bool OpenFile()
	{
		return OpenFile(FileName);
	}

	virtual public bool OpenFile (System.Object index)
	{
		return OpenFile(FileName, RuntimeServices.UnboxInt32(index));
	}
	
	virtual public bool OpenFile (String filename)
	{
		return OpenFile(filename, crDialogue.gkContinue);
	}
	
	virtual public int Speak()
	{
		return Speak(crDialogue.gkContinue);
	}
	
	/// <summary>
	/// Shows line id, or with gkContinue the next page or next line. Returns gkTrue when a page was
	/// filled, gkFalse after a redirect, an error or a gkNone request, and gkNone when the
	/// conversation ends.
	/// </summary>
	virtual public int Speak(int id)
	{		
		int startAt = 0;
		try
		{
			if (id == crDialogue.gkNone)
			{
				EndDialogue();
				return crDialogue.gkFalse;
			}
			else if (id == crDialogue.gkContinue)
			{
				if (currentlySpeakingLine > crDialogue.gkNone)
					id = currentlySpeakingLine;
				else
				{
					crDialogueLine l = (crDialogueLine)lines[0];
					id = l.id;
				}
				// Continuing a line with 45 entries shows pages 0-19, 20-39 and 40-44. The third
				// continue finds 45 <= 3*20 and moves on: to the selected option's target on a
				// choice line, otherwise to next[0].
				if (id == currentlySpeakingLine) //wants to continue where we left off..
				{
					startAtIncrement++;
					if (currentLine.line.length <= (startAtIncrement*maxLinesToShow))
					{
						if (currentLine.isChoice)
							startAt = RuntimeServices.UnboxInt32(currentLine.next[selection]);
						else
							startAt = RuntimeServices.UnboxInt32(currentLine.next[0]);
						mustProcessReq = true;
						startAtIncrement = 0;
					}
					else
					{
						startAt = id;
						mustProcessReq = false;
					}
				}
				else
				{
					// Reached when no line is active; with currentlySpeakingLine at gkNone, the
					// first line in the list is started.
					mustProcessReq = true;
					startAtIncrement = 0;
					if (currentlySpeakingLine == crDialogue.gkNone)
					{
						crDialogueLine l = (crDialogueLine)lines[0];
						startAt = l.id;
					}
					else if (currentLine.isChoice)
						startAt = RuntimeServices.UnboxInt32(currentLine.next[selection]);
					else
						startAt = RuntimeServices.UnboxInt32(currentLine.next[0]);
				}
			}
			else
			{
				// Asking again for the line already shown turns to its next page, or ends the
				// conversation when it has no more pages.
				if (id == currentlySpeakingLine)
				{
					if (currentLine.line.length > ((startAtIncrement+1)*maxLinesToShow))
					{
						startAtIncrement++;
						mustProcessReq = false;
					}
					else
					{
						Boo.Lang.Builtins.print("Opted to quit rather than speak line "+id);
						EndDialogue();
						return crDialogue.gkNone;
					}
				}
				else
				{
					startAtIncrement = 0;
					mustProcessReq = true;
				}
				startAt = id;
			}
			if (startAt == crDialogue.gkNone)
			{
				EndDialogue();
				return crDialogue.gkNone;
			}
			// find falls back to the first line when the id is missing, so currentlySpeakingLine
			// takes the found line's own id.
			if (startAt != currentlySpeakingLine)
			{
				selection = 0;
				currentLine = find(startAt);
				currentlySpeakingLine = currentLine.id;
				startAtIncrement = 0;
			}
			if (gameKeysInUse != null)
			{
				// mustProcessReq is true only on entering a line, so later pages never recheck
				// requirements or apply key actions twice.
				if (mustProcessReq && (currentLine.requirements.length > 0))
				{
					for (int x=0; x<currentLine.requirements.length; x++)
					{
						crDialogueReq r = (crDialogueReq)currentLine.requirements[x];
						switch(r.kind)
						{
							// "+" needs the key at or above the value and "-" needs it below. A
							// failed check speaks the redirect line instead, which fills the page
							// itself.
							case "+":
								if (gameKeysInUse.doesNotHave(r.name, r.value))
								{
									Speak(r.redir);
									return crDialogue.gkFalse;
								}
							break;
							case "-":
								if (gameKeysInUse.doesHave(r.name, r.value))
								{
									Speak(r.redir);
									return crDialogue.gkFalse;
								}
							break;
						}
					}
				}
				if ((gameKeysInUse != null) && (mustProcessReq) && (currentLine.keys.length > 0))
				{
					for (int x=0; x<currentLine.keys.length; x++)
					{
						crDialogueKey r = (crDialogueKey)currentLine.keys[x];
						switch(r.kind)
						{
							case "+":
								gameKeysInUse.add(r.name, UnityBuiltins.parseInt(r.value));
							break;
							case "-":
								gameKeysInUse.subtract(r.name, UnityBuiltins.parseInt(r.value));
							break;
							// Other kinds go out as "kind name value" text to ProcessKeys on the
							// parent object and its children; no receiver is required.
							default:
								String txt = r.kind + " "+r.name+" "+r.value;
								parent.BroadcastMessage("ProcessKeys", txt, SendMessageOptions.DontRequireReceiver);
							break;
						}
					}
				}
			}

			// startAt is reused as an offset into the text entries: page 2 copies entries 40 to
			// 59, padding past the end with blanks.
			startAt = maxLinesToShow*startAtIncrement;
			for (int stp=0; stp<maxLinesToShow; stp++)
			{
				if (startAt < currentLine.line.length)
					linesToShow[stp] = (String)currentLine.line[startAt];
				else
					linesToShow[stp] = "";
				startAt++;
			}
			
			// Choice lines keep the old formattedText, since GetFormattedText returns an empty
			// string for them and their options are read through currentOptions.
			if (!currentLine.isChoice)
				formattedText = currentText();
			
			return crDialogue.gkTrue;
		}
		catch (Exception)
		{
			Debug.Log("There was an error when requesting ID: "+id+" continueFrom set to:"+startAt);
		}
		return crDialogue.gkFalse;		
	}
}

/// <summary>
/// Shared status codes: gkNone means no line or the end of the conversation, gkContinue asks Speak
/// to go on, and gkFalse and gkTrue are Speak results.
/// </summary>
[Serializable()]
public class crDialogue : MonoBehaviour
{
	[NonSerialized] public static int gkNone = -1;
	[NonSerialized] public static int gkNotFound = -2;
	[NonSerialized] public static int gkContinue = -3;
	[NonSerialized] public static int gkFalse = 0;
	[NonSerialized] public static int gkTrue = 1;
}
