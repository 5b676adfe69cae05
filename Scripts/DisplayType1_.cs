/*
 * Draws a three-panel dialogue box whose panels slide in from screen edges. _PanelInfo is a small
 * state machine: ChangeState puts a panel at its start position, and each Update moves it by
 * slideAmount pixels per second until it crosses the edge. DisplayType1_ owns a left and a right
 * avatar panel and a bottom text panel. ActivateDisplay slides the text panel in, and Draw swaps
 * the avatar side whenever the speaker's side changes. Draw then lays out the current line, or a
 * list of option buttons, inside the text panel.
 */
using UnityEngine;

[System.Serializable]
public class _PanelInfo
{
	public Rect position = new Rect(0,0,500,600);
	public eActiveStates activeState = eActiveStates.Deactivated;
	public eScreenSide side = eScreenSide.Left;
	public float slideAmount = 5;
	public Texture2D anImage;

	/// <summary>
	/// These values override the field initializers, which run first; a default panel is 500x700 at
	/// y=100 and slides at 750 px per second.
	/// </summary>
	public _PanelInfo()
	{
		position = new Rect(0,100,500,700);
		activeState = eActiveStates.Deactivated;
		side = eScreenSide.Left;
		slideAmount = 750;
	}

	/// <summary>
	/// Only the sliding states set a start position. Activating jumps the panel just off-screen on
	/// its side, while any other state snaps it to its fully shown place.
	/// </summary>
	public virtual void ChangeState( eActiveStates state )
	{
		// hard to believe anyone asked (except, well, me) but if its the same state,
		// take no action
		if( state == activeState ) return;
		// we may have given an order, we don't want to cancel it if we are going it
		if( ( state == eActiveStates.Deactivating && activeState == eActiveStates.Deactivated ) ||
			( state == eActiveStates.Activating && activeState == eActiveStates.Activated ) )
			{
				return;
			}
		activeState = state;
		
		if( activeState == eActiveStates.Activating )
		{
			switch( side )
			{
				case eScreenSide.Left:
					position.x = -position.width;
					break;
				case eScreenSide.Right:
					position.x = Screen.width;
					break;
				case eScreenSide.Bottom:
					position.y = Screen.height;
					break;
				case eScreenSide.Top:
					position.y = -position.height;
					break;
			}
		}
		else
		{
			switch( side )
			{
				case eScreenSide.Left:
					position.x = 0;
					break;
				case eScreenSide.Right:
					position.x = Screen.width - position.width;
					break;
				case eScreenSide.Bottom:
					position.y = Screen.height - position.height;
					break;
				case eScreenSide.Top:
					position.y = 0;
					break;
			}
		}
	}
		
	/// <summary>
	/// Moves the panel one step and switches it to Activated or Deactivated once it passes the
	/// edge. For example, a left panel 500 wide starts at x=-500 and at 750 px/s with dt 0.02 gains
	/// 15 px a frame, so it reaches x&gt;=0 after about 34 frames.
	/// </summary>
	public virtual void Update()
	{
		if( activeState == eActiveStates.Deactivated ) return;
		
		float magnitude = slideAmount * Time.deltaTime;
		if( activeState == eActiveStates.Activating )
		{
			switch( side )
			{
				case eScreenSide.Left:
					position.x += magnitude;
					break;
				case eScreenSide.Right:
					position.x -= magnitude;
					break;
				case eScreenSide.Bottom:
					position.y -= magnitude;
					break;
				case eScreenSide.Top:
					position.y += magnitude;
					break;
			}
			switch( side )
			{
				case eScreenSide.Left:
					if( position.x >= 0 ) { activeState = eActiveStates.Activated; }
					break;
				case eScreenSide.Right:
					if( position.x <= Screen.width - position.width ) 
					{ activeState = eActiveStates.Activated; }
					break;
				case eScreenSide.Bottom:
					if( position.y <= Screen.height - position.height ) 
						{ activeState = eActiveStates.Activated; }
					break;
				case eScreenSide.Top:
					if( position.y >= 0 ) { activeState = eActiveStates.Activated; }
					break;
			}
		}
		else if( activeState == eActiveStates.Deactivating )
		{
			switch( side )
			{
				case eScreenSide.Left:
					position.x -= magnitude;
					break;
				case eScreenSide.Right:
					position.x += magnitude;
					break;
				case eScreenSide.Bottom:
					position.y += magnitude;
					break;
				case eScreenSide.Top:
					position.y -= magnitude;
					break;
			}
			switch( side )
			{
				case eScreenSide.Left:
					if( position.x <= -position.width ) { activeState = eActiveStates.Deactivated; }
					break;
				case eScreenSide.Right:
					if( position.x >= Screen.width ) 
					{ activeState = eActiveStates.Deactivated; }
					break;
				case eScreenSide.Bottom:
					if( position.y >= Screen.height ) 
						{ activeState = eActiveStates.Deactivated; }
					break;
				case eScreenSide.Top:
					if( position.y <= -position.height ) { activeState = eActiveStates.Deactivated; }
					break;
			}
		}
		else
		{
			// Only reached by a direct call, since Draw calls Update only while sliding; it puts
			// the panel's bottom edge on the screen's bottom.
			position.y = Screen.height - position.height;
		}
	}
		
	public virtual void Activate()
	{
		ChangeState( eActiveStates.Activating );
	}
	
	public virtual void Deactivate()
	{
		ChangeState( eActiveStates.Deactivating );
	}
	
	/// <summary>
	/// Sliding advances once per Draw call, so panels animate only while something draws them.
	/// </summary>
	public virtual void Draw()
	{
		if( activeState == eActiveStates.Activating || activeState == eActiveStates.Deactivating ) Update();
		if( activeState != eActiveStates.Deactivated && anImage ) GUI.DrawTexture( position, anImage );
	}
}

[System.Serializable]
public class DisplayType1_ : _crDialogue
{
	/// <summary>
	/// Index 0 is the left avatar panel, 1 the right avatar panel and 2 the bottom text box; Draw
	/// and ActivateDisplay rely on this order.
	/// </summary>
	private _PanelInfo[] panels = new _PanelInfo[3];
	public Texture2D textBackground;
	public Texture2D highlightBar;
	
	private int sideToShow;
	/// <summary>
	/// -1 matches neither side, so the first Draw always activates an avatar panel.
	/// </summary>
	private int lastSide = -1;
	
	public DisplayType1_()
	{
		for( int t = 0; t < panels.Length; t++ ) panels[t] = new _PanelInfo();
		panels[1].side = eScreenSide.Right;				// avatar slides in from the right
		panels[2].side = eScreenSide.Bottom;			// dialogue box slides from bottom
		panels[2].slideAmount = 250;					// why not make it fast
		panels[2].position = new Rect( 0, 650, 1024, 150 ); 	// ...but any wider and the damn think doesn't fit
	}
	
	/// <summary>
	/// Only the text box slides in here; the avatar panels are started by Draw once a speaker is
	/// known.
	/// </summary>
	public virtual void ActivateDisplay()
	{
		panels[2].anImage = textBackground;
		panels[2].Activate();
	}
	
	public virtual void Draw()
	{
		if( !fileIsLoaded() ) return;
		
		string speakingName = whoIsSpeakingName( 0 );
		// A speaker name containing the substring, in any case, goes on the left (0) and every
		// other name on the right (1).
		sideToShow = ( speakingName.ToLower().IndexOf( "peasant" ) < 0 ? 1 : 0 );
		// The avatar image is assigned only when the side changes, so consecutive speakers on the
		// same side keep the first image.
		if( sideToShow != lastSide )
		{
			lastSide = sideToShow;
			if( sideToShow == 0 )
			{
				panels[0].Activate();
				panels[1].Deactivate();
				panels[0].anImage = whoIsSpeakingAvatar();
			}
			else
			{
				panels[1].Activate();
				panels[0].Deactivate();
				panels[1].anImage = whoIsSpeakingAvatar();
			}
		}
		foreach( _PanelInfo panel in panels ) panel.Draw();
		
		// Insets the text area inside the box: with the default 1024x150 box this gives a 984x125
		// area starting 20 px in from the box's left and top edges.
		Rect pRect = panels[2].position;
		pRect.x += 20;
		pRect.y += 20;
		pRect.width -= 40;
		pRect.height -= 25;
		GUI.BeginGroup( pRect );
		Rect rect;
		if( currentIsChoice() )
		{
			for( int o = 0; o < currentOptionCount(); o++ )
			{
				// Each option row is 30 px high, starting 5 px down, so rows sit at y=5, 35, 65
				// and 95, and four rows fit the 125 px area.
				rect = new Rect( 0, o * 30 + 5, pRect.width, 30 );
				if( o == GetSelectionIndex() ) GUI.DrawTexture( rect, highlightBar );
				// The square button at the row's right end shows the option index and confirms
				// that option in one click.
				if( GUI.Button( new Rect( rect.width - rect.height - 2, rect.y, rect.height, rect.height ), ( o + "" ) ) ) 
				{
					OptionSelect( o );
					Speak();
					if( HasEnded() ) parent.BroadcastMessage( "OnDialogueEnded", SendMessageOptions.DontRequireReceiver);
				}
				// Clicking a row confirms it only if it is already highlighted; otherwise the
				// first click just moves the highlight.
				if( GUI.Button( rect, currentOptions( o ) ) ) 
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
			rect = new Rect( 0, 0, pRect.width, pRect.height );
			GUI.Label( rect, currentText() );
		}
		GUI.EndGroup();
	}
}
