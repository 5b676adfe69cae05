/*
 * Owns a DisplayType3_ and runs one conversation while enabled: StartDialogue hands over keys and
 * a start index, OnGUI draws each frame, and Update advances from the keyboard or mouse. When the
 * conversation ends or no file opens, it sets Globals.playMode back to Playing and disables
 * itself, so it stays idle until enabled again.
 */
using System;
using UnityEngine;
using Boo.Lang;

[System.Serializable]
public class DialogueType3 : MonoBehaviour {
	public DisplayType3_ DialogueHUD;
	private bool first_mouse_click;
	public bool talkingDialogue;

	public DialogueType3() {
		this.talkingDialogue = true;
	}

	public virtual void OnGUI() {
		if (!DialogueHUD.HasEnded()) {
			DialogueHUD.Draw(talkingDialogue);
		}
	}

	public virtual void StartDialogue(crGameKeys withKeys, bool mouse) {
		this.first_mouse_click = mouse;
		this.StartDialogue(withKeys);
	}

	public virtual void StartDialogue(crGameKeys withKeys) {
		StartDialogue(withKeys, crDialogue.gkContinue);
	}

	public virtual void StartDialogue(crGameKeys withKeys, int atIndex, bool mouse) {
		this.first_mouse_click = mouse;
		this.StartDialogue(withKeys, atIndex);
	}

	public virtual void StartDialogue(crGameKeys withKeys, int atIndex) {
		if (DialogueHUD.FileName != string.Empty) {
			DialogueHUD.parent = this.gameObject;
			DialogueHUD.AssignGameKeys(withKeys);
			DialogueHUD.OpenFile(atIndex);
			// If OpenFile did not load anything, play resumes at once instead of showing an empty
			// box.
			if (_crDialogue.FileIsLoaded) {
				DialogueHUD.ActivateDisplay();
			}
			else {
				Globals.playMode = ePlaymode.Playing;
				this.enabled = false;
			}
		} else {
			Globals.playMode = ePlaymode.Playing;
			this.enabled = false;
		}
	}

	public virtual void OnDialogueEnded() {
		DialogueHUD.ResetDialogue();
		Globals.playMode = ePlaymode.Playing;
		MonoBehaviour.print("disabling in OnDialogueEnded");
		this.enabled = false;
	}

	public virtual void Update() {
		if (!DialogueHUD.HasEnded()) {
			if (DialogueHUD.currentIsChoice()) {
				if (Input.GetKeyDown("return")) {
					DialogueHUD.Speak();
					if(DialogueHUD.HasEnded()) {
						OnDialogueEnded();
					}
				}
				if (Input.GetKeyDown("up")) {
					DialogueHUD.OptionPrevious();
				}
				if (Input.GetKeyDown("down")) {
					DialogueHUD.OptionNext();
				}
			} else {
				// A dialogue opened by a mouse click ignores the mouse for its first plain-line
				// frame, so the click that opened it does not also skip the first line. Return
				// still works on that frame.
				if ((Input.GetKeyDown("return")) || (Input.GetMouseButtonDown(0) && !first_mouse_click)) {
					DialogueHUD.Speak();
					if (DialogueHUD.HasEnded()) {
						OnDialogueEnded();
					}
				}
				if (first_mouse_click) {
					this.first_mouse_click = false;
				}
			}
		}
	}

	public virtual void Awake() {
		// Starts disabled so OnGUI and Update stay silent until an action script enables it.
		this.enabled = false;
	}

}
