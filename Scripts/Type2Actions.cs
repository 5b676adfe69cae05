/*
 * On SpeakTo, starts the DialogueType2 on the same object after switching play mode to Dialogue
 * and enabling it; without that component nothing happens.
 */
using System;
using UnityEngine;
using Boo.Lang;

[System.Serializable]
public class Type2Actions : MonoBehaviour {
	
	public Type2Actions() {
	}
	
	public virtual void SpeakTo() {
		DialogueType2 aDialogBox = (DialogueType2) GetComponent(typeof(DialogueType2));
		if(aDialogBox) {
			Globals.playMode = ePlaymode.Dialogue;	
			aDialogBox.enabled = true;
			aDialogBox.StartDialogue(Globals.MainKeys);
		}
	}
}
