/*
 * Draws the dialogue as a fixed layout anchored to the bottom-right corner: an avatar square, a
 * text background to its left, and the text or option buttons inside it. Nothing animates, so
 * ActivateDisplay is empty, and every draw reads the current speaker and line afresh.
 */
using UnityEngine;

[System.Serializable]
public class DisplayType2_ : _crDialogue
{
	public Texture2D textBackground;
	public Texture2D avatarBG;
	public Texture2D highlightBar;
	public GUIStyle thisFont;
	
	public virtual void ActivateDisplay() // use this to start any animations
	{
	}
	
	public virtual void Draw()
	{
		if( !fileIsLoaded() ) return;
		
		// figure out the on-screen positions
		Rect avatarRect = new Rect( Screen.width - 185, Screen.height - 185, 180, 180 );
		// The avatar is 180x180, inset 5 px from the right and bottom edges. The 610x150
		// background ends 10 px left of the avatar, and the 575x125 text area sits 20 px inside
		// the background's left edge and 10 px below its top.
		Rect bgRect = new Rect( Screen.width - 800, Screen.height - 155, 610, 150 );
		Rect textRect = new Rect( Screen.width - 780, Screen.height - 145, 575, 125 );
		
		// draw the textures
		if( avatarBG ) GUI.DrawTexture( avatarRect, avatarBG );
		GUI.DrawTexture( avatarRect, whoIsSpeakingAvatar() );
		GUI.DrawTexture( bgRect, textBackground );
		
		// draw the text
		GUI.BeginGroup( textRect );
		Rect rect;
		if( currentIsChoice() )
		{
			for( int o = 0; o < currentOptionCount(); o++ )
			{
				// Rows are 30 px high but spaced 27 px apart, so they overlap by 3 px; rows start
				// at y=5, 32, 59 and 86, and four fit in 125 px.
				rect = new Rect( 0, o * 27 + 5, textRect.width, 30 );
				if( o == GetSelectionIndex() ) GUI.DrawTexture( rect, highlightBar );
				if( GUI.Button( new Rect( rect.width - rect.height - 2, rect.y, rect.height, rect.height ), ( o + "" ) ) ) 
				{ 
					OptionSelect( o ); 
					Speak(); 
					if( HasEnded() ) parent.BroadcastMessage( "OnDialogueEnded", SendMessageOptions.DontRequireReceiver);
				}
				if( GUI.Button( rect, currentOptions( o ), thisFont ) ) 
				{
					if( o == GetSelectionIndex() )
					{
						Speak();
						if( HasEnded() ) parent.BroadcastMessage( "OnDialogueEnded", SendMessageOptions.DontRequireReceiver);
					}
					else
					{
						OptionSelect( o );
					}
				}
			}
		}
		else
		{
			rect = new Rect( 0, 0, textRect.width, textRect.height );
			GUI.Label( rect, currentText(), thisFont );
		}
		GUI.EndGroup();
	}
}
