/*
 * Owns an OmosaDialogue_ and runs its conversation while enabled, drawing it from OnGUI and
 * advancing it from Update. In question mode the file to open comes from player preferences
 * instead of the inspector. Ending, or failing to open a file, resumes play and disables the
 * component.
 */
using System;
using UnityEngine;
using Boo.Lang;

[System.Serializable]
public class Omosa_teldaza_dialogue : MonoBehaviour {
	public OmosaDialogue_ DialogueHUD;
	private bool first_mouse_click;
	public bool talkingDialogue;
	private GameObject alert;

	public Omosa_teldaza_dialogue() {
		this.talkingDialogue = true;
	}
	
	public virtual void OnGUI() {
		// A lower GUI.depth draws on top, so this GUI sits behind any GUI drawn at depth 0.
		GUI.depth = 1;
		if (!DialogueHUD.HasEnded()) {
			DialogueHUD.Draw(talkingDialogue);
		}
	}
	
	public virtual void StartDialogue(crGameKeys withKeys, bool mouse) {
		this.first_mouse_click = mouse;
		StartDialogue(withKeys);
	}

	public virtual void StartDialogue(crGameKeys withKeys) {
		StartDialogue(withKeys, crDialogue.gkContinue);
	}

	public virtual void StartDialogue(crGameKeys withKeys, int atIndex, bool mouse) {
		this.first_mouse_click = mouse;
		StartDialogue(withKeys, atIndex);
	}

	public virtual void StartDialogue(crGameKeys withKeys, int atIndex) {
		// don't show the alert when dialogue has already began
		if (alert != null) {
			alert.SetActiveRecursively(false);
		}
		if (DialogueHUD.questionAnswer) {
			// new way to present platform question
			string username = PlayerPrefs.GetString("current_user");
			// When nothing is stored under the key, GetString gives an empty string, FileName
			// becomes empty and the branch below resumes play.
			DialogueHUD.FileName = PlayerPrefs.GetString(username+"_condition");
		}
		if (DialogueHUD.FileName != string.Empty) {
			DialogueHUD.parent = this.gameObject;
			DialogueHUD.AssignGameKeys(withKeys);
			DialogueHUD.OpenFile(atIndex);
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
				// Return advances plain lines only outside question mode; in question mode,
				// clicking the on-screen text is the way forward.
				if ((Input.GetKeyDown("return")) && !DialogueHUD.questionAnswer) {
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
		this.enabled = false;
		// Also resets the display and sets play mode to Playing at load, so the scene starts in
		// normal play.
		this.OnDialogueEnded();
	}
}
