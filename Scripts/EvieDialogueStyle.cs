/*
 * Runs a list of conversation files through an EvieDialogueStyle_. Each frame it draws the current
 * file; when a file ends, FileName moves to the next entry of dialogueFiles and the dialogue
 * starts again. After the last file it resumes play, disables itself and broadcasts ShowRestart.
 */
using UnityEngine;
using Boo.Lang;
using System;

[System.Serializable]
public class EvieDialogueStyle : MonoBehaviour {
	public EvieDialogueStyle_ DialogueHUD;

	public EvieDialogueStyle () {
	}

	public virtual void OnGUI() {
		if (!DialogueHUD.HasEnded()) {
			DialogueHUD.Draw();
		}
	}

	public virtual void StartDialogue(crGameKeys withKeys) {
		StartDialogue(withKeys, crDialogue.gkContinue);
	}

	public virtual void StartDialogue(crGameKeys withKeys, int atIndex) {
		if (DialogueHUD.FileName != string.Empty) {
			DialogueHUD.parent = this.gameObject;
			DialogueHUD.AssignGameKeys(withKeys);
			DialogueHUD.OpenFile(atIndex);
			// The display is activated here without checking that the file loaded.
			DialogueHUD.ActivateDisplay();
		} else {
			Globals.playMode = ePlaymode.Playing;
			this.enabled = false;
		}
	}

	public virtual void OnDialogueEnded() {
		DialogueHUD.ResetDialogue();
		Globals.playMode = ePlaymode.Playing;
		this.enabled = false;
		if (DialogueHUD.dialogueFiles != null) {
			// find current conditionX.txt under dialogueFiles
			int currentI = System.Array.IndexOf(DialogueHUD.dialogueFiles, DialogueHUD.FileName);
			if (currentI < DialogueHUD.dialogueFiles.Length-1) {
				// get next file name in list
				DialogueHUD.FileName = DialogueHUD.dialogueFiles[currentI + 1];
				print(DialogueHUD.FileName);
				Globals.playMode = ePlaymode.Dialogue;
				this.enabled = true;
				StartDialogue(Globals.MainKeys);
				return;
			}
		}
		DialogueHUD.ResetDialogue();
		Globals.playMode = ePlaymode.Playing;
		this.enabled = false;
		gameObject.BroadcastMessage("ShowRestart");
		print("restarting");
	}

	public virtual void Awake() {
		this.enabled = false;
		// Only the OSX web player gets the OSX pointer; every other platform gets the WIN one.
		if(Application.platform == RuntimePlatform.OSXWebPlayer){ 
			DialogueHUD.SetPointer("OSX");      
		} else {
			DialogueHUD.SetPointer("WIN");
		}
	}
}
