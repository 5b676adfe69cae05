/*
 * Draws one conversation step with the immediate-mode GUI in the lower-right corner: a speaker
 * avatar, a text background, and either the current line or a list of reply rows. DialogueType3
 * calls it from OnGUI and assigns parent beforehand. Choices go through the _crDialogue base, and
 * when the base reports the end, OnDialogueEnded is broadcast to parent so its owner can reset and
 * resume play.
 */
using System;
using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
public class DisplayType3_ : _crDialogue {
	public Texture2D textBGTop;
	public Texture2D textBGBottom;
	public Texture2D avatarBGTop;
	public Texture2D avatarBGBottom;
	public Texture2D highlightBarTop;
	public Texture2D highlightBarBottom;
	public GUIStyle thisFont;

	/// <summary>
	/// Rebuilt on every Draw from the current screen size, so a resize takes effect on the next
	/// frame.
	/// </summary>
	Rect avatarRect;
	Rect textBGRect;
	Rect textPos;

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
		// Speaker 0 gets a 320-tall text box and other speakers a 150-tall one. At 1280x720
		// speaker 0's box is (480, 395, 610, 320), and its right edge at 1090 sits 5 pixels left
		// of the avatar at x 1095.
		if (base.whoIsSpeakingID() == 0) {
			this.avatarRect = new Rect(Screen.width - 185, Screen.height - 185, 180, 180);
			this.textBGRect = new Rect(Screen.width - 800, Screen.height - 325, 610, 320);
			this.textPos = new Rect(Screen.width - 780, Screen.height - 310, 575, 315);
			this.textBackground = this.textBGTop;
			this.avatarBG = this.avatarBGTop;
			this.highlightBar = this.highlightBarTop;
		} else {
			this.avatarRect = new Rect(Screen.width - 185, Screen.height - 185, 180, 180);
			this.textBGRect = new Rect(Screen.width - 800, Screen.height - 155, 610, 150);
			this.textPos = new Rect(Screen.width - 780, Screen.height - 145, 575, 125);
			this.textBackground = this.textBGBottom;
			this.avatarBG = this.avatarBGBottom;
			this.highlightBar = this.highlightBarBottom;
		}
		if (avatarBG) {
			GUI.DrawTexture(avatarRect, avatarBG);
		}
		GUI.DrawTexture(avatarRect, base.whoIsSpeakingAvatar());
		GUI.DrawTexture(textBGRect, textBackground);
		GUI.BeginGroup(textPos);
		Rect groupRect = new Rect();
		if (base.currentIsChoice()) {
			for (int x = 0; x < base.currentOptionCount(); x++) {
				// Rows are 27 apart but 30 tall, so neighbours overlap by 3 pixels. Inside the
				// 125-tall group used for other speakers, row 5 starts at 140 and is clipped.
				groupRect = new Rect(0, x*27 + 5, this.textPos.width, 30);
				if (x == base.GetSelectionIndex()) {
					GUI.DrawTexture(groupRect, this.highlightBar);
				}
				if (GUI.Button(groupRect, base.currentOptions(x), this.thisFont)) {
					// A click on an unselected row only moves the selection, and a second click on
					// that row speaks it.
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
			groupRect = new Rect(0, 0, this.textPos.width, this.textPos.height);
			GUI.Label(groupRect, base.currentText(), this.thisFont);
		}
		GUI.EndGroup();
	}
}
