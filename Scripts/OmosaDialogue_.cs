/*
 * Draws one conversation step for Omosa_teldaza_dialogue in one of two layouts. The default is a
 * lower-right box. With questionAnswer set, it is a centred question box, plus a second box below
 * prompting a typed answer while speaker 0 speaks. Replies and lines are buttons that advance the
 * conversation through the base class and broadcast OnDialogueEnded to parent when it ends.
 */
using System;
using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
public class OmosaDialogue_ : _crDialogue {
	public Texture2D textBGTop;
	public Texture2D textBGBottom;
	public Texture2D avatarBGTop;
	public Texture2D avatarBGBottom;
	public Texture2D highlightBarTop;
	public Texture2D highlightBarBottom;
	/// <summary>
	/// Selects the centred layout. The owner also reads this flag to take FileName from player
	/// preferences and to ignore return on plain lines.
	/// </summary>
	public bool questionAnswer = false;
	public GUIStyle thisFont;

	Rect avatarRect;
	Rect textBGRect;
	Rect textPos;

	Rect avatarRect_answer;
	Rect textBGRect_answer;
	Rect textPos_answer;
	
	Texture2D textBackground;
	Texture2D avatarBG;
	Texture2D highlightBar;
	
	public virtual void ActivateDisplay() {}
	
	public virtual void Draw(System.Object talkingDialogue) {
		if (!fileIsLoaded()) {
			return;
		}
		if (RuntimeServices.ToBool(talkingDialogue)) {
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, thisFont);
		}
		// drawing change for platform type questions
		if (questionAnswer) {
			// Rects are centred on Screen.width/2. At 1280x720 the 610-wide box spans x 335 to 945
			// with the avatar at 950. The answer box sits at y 525, 5 pixels under the 150-tall
			// question box at 370.
			avatarRect = new Rect(Screen.width/2 + 305 + 5, Screen.height-350, 150, 150);
			textBGRect = new Rect(Screen.width/2 - 305, Screen.height-350, 610, 150);
			textPos = new Rect(Screen.width/2 - 285, Screen.height-340, 575, 125);
			
			avatarRect_answer = new Rect(Screen.width/2 - 305 -155, Screen.height-350+155, 150, 150);
			textBGRect_answer = new Rect(Screen.width/2 - 305, Screen.height-350+155, 610, 160);
			textPos_answer = new Rect(Screen.width/2 - 285, Screen.height-350+160, 575, 125);

		} else {
			avatarRect = new Rect(Screen.width-155, Screen.height-155, 150, 150);
			textBGRect = new Rect(Screen.width - 770, Screen.height - 155, 610, 150);
			textPos = new Rect(Screen.width - 750, Screen.height - 145, 575, 125);	
		}
		textBackground = textBGBottom;
		avatarBG = avatarBGBottom;
		highlightBar = highlightBarBottom;
		

		if (avatarBG) {
			GUI.DrawTexture(avatarRect, avatarBG);
		}
		GUI.DrawTexture(avatarRect, base.whoIsSpeakingAvatar());
		GUI.DrawTexture(textBGRect, textBackground);
		if (questionAnswer && whoIsSpeakingID() == 0) {
			GUI.DrawTexture(avatarRect_answer, base.getAvatar(2));
			GUI.DrawTexture(textBGRect_answer, textBackground);
			GUI.Label(textPos_answer, "Type answer below", thisFont);
		}
		GUI.BeginGroup(textPos);
		Rect groupRect = new Rect();
		if (base.currentIsChoice()) {
			for (int x = 0; x < base.currentOptionCount(); x++) {
				groupRect = new Rect(0, x*27 + 5, textPos.width, 30);
				if (x == base.GetSelectionIndex()) {
					GUI.DrawTexture(groupRect, this.highlightBar);
				}
				if (GUI.Button(groupRect, base.currentOptions(x), this.thisFont)) {
					if (x == base.GetSelectionIndex()) {
						base.Speak();
						if (base.HasEnded()) {
							parent.BroadcastMessage("OnDialogueEnded", SendMessageOptions.DontRequireReceiver);
						}
					} else {
						base.OptionSelect(x);
					}
				}
			}
		} else {
			groupRect = new Rect(0, 0, textPos.width, textPos.height);
			if (questionAnswer) {
				// In question mode a click advances only lines from speakers other than 0, so a
				// speaker-0 line stays up while the answer box shows.
				if (GUI.Button(groupRect, base.currentText(), this.thisFont)) {
					// for instructions, run through a LINE at a time to get to next TYPEBOX at the end
					if (base.whoIsSpeakingID() != 0)
						base.Speak();

					if (base.HasEnded()) {
						parent.BroadcastMessage("OnDialogueEnded", SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			else if (!string.IsNullOrEmpty(base.currentText())) {
				// Outside question mode an empty line draws no button, so there is nothing to
				// click to advance it.
				if (GUI.Button(groupRect, base.currentText(), this.thisFont)) {
					base.Speak();
					if (base.HasEnded()) {
						parent.BroadcastMessage("OnDialogueEnded", SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
		GUI.EndGroup();
	}
}
