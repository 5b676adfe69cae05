/*
 * On SpeakTo, starts the DialogueType1 on the same object after switching play mode to Dialogue
 * and enabling it; without that component nothing happens.
 */
using System;
using UnityEngine;
using Boo.Lang;

[System.Serializable]
public class Type1Actions : MonoBehaviour {
	
	public Type1Actions() {
	}
	
	public virtual void SpeakTo() {
		DialogueType1 aDialogBox = (DialogueType1) GetComponent(typeof(DialogueType1));
		if(aDialogBox) {
			Globals.playMode = ePlaymode.Dialogue;
			aDialogBox.enabled = true;
			aDialogBox.StartDialogue(Globals.MainKeys);
		}
	}
}
