/*
 * Runs a dialogue on this GameObject through a DisplayType1_ panel. Awake disables it, and a
 * caller enables it and then calls StartDialogue. Update turns keys and clicks into Speak or
 * option moves, and OnGUI draws until the display reports the end. OnDialogueEnded then resets the
 * display, restores Playing mode and disables the component.
 */
using UnityEngine;

[System.Serializable]
public class DialogueType1 : MonoBehaviour
{
	public DisplayType1_ DialogueHUD;
	
	public virtual void OnGUI()
	{
		if( !DialogueHUD.HasEnded() ) DialogueHUD.Draw();
	}

	public virtual void StartDialogue( crGameKeys withKeys )
	{
		StartDialogue( withKeys, crDialogue.gkContinue );
	}
	
	public virtual void StartDialogue( crGameKeys withKeys, int atIndex )
	{
		if( DialogueHUD.FileName != string.Empty )
		{
			// The display's buttons broadcast OnDialogueEnded to parent, so it must point at this
			// object before anything is drawn.
			DialogueHUD.parent = gameObject;
			DialogueHUD.AssignGameKeys( withKeys );
			DialogueHUD.OpenFile( atIndex );
			DialogueHUD.ActivateDisplay();
		}
		else
		{
			Globals.playMode = ePlaymode.Playing;
			enabled = false;
		}
	}
	
	public virtual void OnDialogueEnded()
	{
		DialogueHUD.ResetDialogue();
		Globals.playMode = ePlaymode.Playing;
		enabled = false;
	}
	
	public virtual void Update()
	{
		if( !DialogueHUD.HasEnded() )
		{
			// On choice lines the mouse acts only through the display's own buttons; here Return
			// confirms the highlighted option and the arrows move it.
			if( DialogueHUD.currentIsChoice() )
			{
				if( Input.GetKeyDown("return") )
				{
					DialogueHUD.Speak();
					if( DialogueHUD.HasEnded() ) OnDialogueEnded();
				}
				if( Input.GetKeyDown("up") ) DialogueHUD.OptionPrevious();
				if( Input.GetKeyDown("down") ) DialogueHUD.OptionNext();
			}
			else if( ( Input.GetKeyDown("return") || Input.GetMouseButtonDown(0) ) )
			{
				DialogueHUD.Speak();
				if( DialogueHUD.HasEnded() ) OnDialogueEnded();
			}
		}
	}
	
	public virtual void Awake()
	{
		enabled = false;
	}
}
