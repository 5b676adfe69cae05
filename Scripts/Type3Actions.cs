/*
 * Starts the DialogueType3 cached from the same object in Start, after switching play mode to
 * Dialogue and enabling it.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[System.Serializable]
public class Type3Actions : MonoBehaviour {
	private DialogueType3 dlg;
	
	public Type3Actions() {
	}
	
	public virtual void Start() {
		this.dlg = (DialogueType3)GetComponent(typeof(DialogueType3));
	}
	
	public virtual void SpeakTo(object mouse) {
		if(dlg) {
			Globals.playMode = ePlaymode.Dialogue;
			dlg.enabled = true;
			// Invoked dynamically, so the StartDialogue overload is picked from the runtime type
			// of mouse. A bool reaches the overload that records whether a mouse click opened the
			// dialogue.
			UnityRuntimeServices.Invoke(dlg, "StartDialogue", new object[] {
				Globals.MainKeys,
				mouse
			}, typeof(MonoBehaviour));
		}
	}

	public virtual void Interact(object mouse) {
		if(dlg) {
			Globals.playMode = ePlaymode.Dialogue;
			dlg.enabled = true;
			dlg.StartDialogue(Globals.MainKeys, (bool)mouse);
		}
	}
	
	public virtual void ProcessKeys(string @params) {
		UnityScript.Lang.Array keys = @params.Split(' ');
	}
	
	public virtual void Main() {
		new RequireComponent(typeof(DialogueType3));
	}
}
