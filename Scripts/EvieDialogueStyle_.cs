/*
 * Draws conversation steps as speech bubbles anchored to two scene points projected onto the
 * screen, with an optional form (a single-choice grid or checkboxes) above the reply buttons.
 * Speaker 0's lines go in a tailed bubble at EvieDialogPos; other text and the replies go in a box
 * at ResponseDialogPos. The flags displaychoice and keep_last_speech_bubble carry the last
 * speaker-0 line across frames so it stays visible while replies show. A clicked reply is
 * broadcast to parent as SaveAnswer, then selected and spoken.
 */
using System;
using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[System.Serializable]
public class EvieDialogueStyle_ : _crDialogue{
	public Transform EvieDialogPos;
	public Transform ResponseDialogPos;
	public Texture2D textBackground;
	public Texture2D avatarBG;
	public Texture2D highlightBar;
	public Texture2D callout_tail;
	public Texture2D WINpointer;
	public Texture2D OSXpointer;
	public string[] dialogueFiles;

	public GUISkin guiSkin;
	Texture2D pointer;

	public bool displaychoice;
	public bool displayFormItem;
	public bool displaySingleAnswer;
	public bool displayMultipleAnswer;
	public string[] displayQuestion;
	public Texture2D displayImage;
	public bool[] checkboxAnswers;
	public string currentQuestionNum = string.Empty;

	/// <summary>
	/// Set while speaker 1 speaks and cleared by speaker 0; while it is set, prev_line is redrawn
	/// in its own bubble.
	/// </summary>
	bool keep_last_speech_bubble;
	string prev_line = string.Empty;
	int selGridInt;

	public virtual void ActivateDisplay() {}

	public virtual void SetPointer(System.Object OS) {
		if (RuntimeServices.EqualityOperator(OS, "OSX")) {
			this.pointer = this.OSXpointer;
		} else {
			this.pointer = this.WINpointer;
		}
	}

	public virtual void Draw() {
		GUI.skin = guiSkin;

		// WorldToScreenPoint measures y from the bottom, so the rects below use Screen.height
		// minus y for GUI coordinates. These calls run before the load check, so a main camera and
		// both transforms are needed even with no file loaded.
		Vector3 whereEvie = Camera.main.WorldToScreenPoint(EvieDialogPos.position);
		Vector3 whereResponse = Camera.main.WorldToScreenPoint(ResponseDialogPos.position);

		if (!fileIsLoaded()) {
			return;
		}
		Rect avatarRect = new Rect(Screen.width-185, Screen.height-185, 180, 180);
		Rect textBGRect = new Rect(whereResponse.x, Screen.height - whereResponse.y, 615, 200);
		Rect textPos = new Rect(whereResponse.x + 10, Screen.height - whereResponse.y + 5, 585, 300);

		// fix if choice gets displayed and bubble starts to move to people's heads, keep bubble sticking out above Evie's head
		if (whoIsSpeakingID() == 1) {
			displaychoice = false;
			keep_last_speech_bubble = true;
		}

		if (whoIsSpeakingID() == 0) {
			keep_last_speech_bubble = false;
			avatarRect = new Rect(5, 5, 198, 213);
			// Bubble height follows the text wrapped at 505 pixels: a 40-pixel text gives a
			// 55-pixel background with the tail drawn right below it.
			float textheight = GUI.skin.label.CalcHeight(new GUIContent(currentText()), 505);  // calcheight returns the font height given a certain width
			textBGRect = new Rect(whereEvie.x, Screen.height - whereEvie.y, 505 , textheight + 15);

			Rect MarkerRect = new Rect(whereEvie.x, Screen.height - whereEvie.y + textheight + 15, callout_tail.width, callout_tail.height);
			textPos = new Rect(whereEvie.x + 10, Screen.height - whereEvie.y + 15, 490, textheight);

			GUI.DrawTexture(MarkerRect, callout_tail);
			GUI.DrawTexture(textBGRect, textBackground);
		}

		// if player choices are active, save the last text displayed at Evie's talking point and don't change it
		if (displaychoice)
			prev_line = currentText();
			
		// override logic to keep bubble, used when multiple choice
		if (keep_last_speech_bubble) {
			// prev_line only updates while displaychoice is true, so it holds the last line seen
			// before speaker 1 cleared that flag.
			float prev_height = GUI.skin.label.CalcHeight(new GUIContent(prev_line), 505);  // calcheight returns the font height given a certain width
			Rect prev_BGRect = new Rect(whereEvie.x, Screen.height - whereEvie.y, 505 , prev_height + 15);
			
			Rect prev_MarkerRect = new Rect(whereEvie.x, Screen.height - whereEvie.y + prev_height + 15, callout_tail.width, callout_tail.height);
			Rect prev_textPos = new Rect(whereEvie.x + 10, Screen.height - whereEvie.y + 15, 490, prev_height);

			GUI.DrawTexture(prev_MarkerRect, callout_tail);
			GUI.DrawTexture(prev_BGRect, textBackground);
			GUI.Label(prev_textPos, prev_line);
		}


		if (avatarBG) {
			GUI.DrawTexture(avatarRect, avatarBG);
		}
		GUI.BeginGroup(textPos);
		Rect groupRect = new Rect();
		if(currentIsChoice()) {
			int yValue = 0;
			for (int x = 0; x < currentOptionCount(); x++) {
				GUIContent labelText = new GUIContent(currentOptions(x));
				// Each reply button is sized to its wrapped text, and yValue stacks the buttons
				// with 5 pixels between them.
				float height = GUI.skin.button.CalcHeight(labelText, textPos.width);  // calcheight returns the font height given a certain width

				if (displayFormItem && x == 0) {
					if (displaySingleAnswer) {
						// The form widgets are drawn above the first reply, and the replies stack
						// below them. The single-answer grid is 30 pixels per question and sets
						// yValue outright, so 3 questions give a 90-tall grid with buttons from y
						// 125.
						selGridInt = GUI.SelectionGrid(new Rect(0,0,textPos.width, 30*displayQuestion.Length), selGridInt, displayQuestion, 1);
						yValue = (40 * displayQuestion.Length) + 5;
					}
					else if (displayMultipleAnswer) {
						if (displayImage) {
							GUI.Label(new Rect(0, 0, displayImage.width, displayImage.height), displayImage);
							for (int p = 0; p < checkboxAnswers.Length; p++) {
								checkboxAnswers[p] = (GUI.Toggle(new Rect(0, 39*p, 28, 28), checkboxAnswers[p], string.Empty));
								yValue += 39;
							}
						}
						else {
							// Each checkbox row adds 25 to yValue. Without an image,
							// displayQuestion needs at least as many entries as checkboxAnswers.
							for (int p = 0; p < checkboxAnswers.Length; p++) {
								checkboxAnswers[p] = (GUI.Toggle(new Rect(0, p*25, 18, 18), checkboxAnswers[p], displayQuestion[p]));
								yValue += 25;
							}
						}
					}
				}

				groupRect = new Rect(0, yValue, textPos.width, height);
				yValue = (int) (yValue + (height + 5));

				if (GUI.Button(groupRect, new GUIContent(currentOptions(x), "highlight"))) {
					// SaveAnswer receives an array of currentQuestionNum and the reply index, sent
					// before OptionSelect and Speak advance the conversation.
					parent.BroadcastMessage("SaveAnswer", new UnityScript.Lang.Array(new object[] {currentQuestionNum, x}));

					OptionSelect(x);
					base.Speak();
					if (base.HasEnded()) {
						parent.BroadcastMessage("OnDialogueEnded", SendMessageOptions.DontRequireReceiver);
					}
				}
				// Each reply button carries the tooltip highlight, which GUI.tooltip reports while
				// the mouse is over it. The cursor then becomes pointer; otherwise it goes back to
				// the default.
				if (!string.IsNullOrEmpty(GUI.tooltip) && GUI.tooltip == "highlight") {
					Cursor.SetCursor(this.pointer, Vector2.zero, CursorMode.Auto);    
				} else {
					Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
				}

			}
		} else {
			float height = GUI.skin.label.CalcHeight(new GUIContent(currentText()), textPos.width);

			groupRect = new Rect(0, 0, textPos.width, height);
			GUI.Label(groupRect, currentText());
		}
		GUI.EndGroup();

	}
}
