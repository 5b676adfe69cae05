using UnityEngine;
using System.Collections.Generic;
// ||
// || PopHUD (version 2.2)
// || --------------------
// ||
// || Version 1.0 - simple and reasonably effecient HUD / Action bar
// || Version 2.0 - 18 April 2010
// ||   * added glyphs when no action is available, as well as with actions
// ||   * added gui text to show informative text, along with states to change it
// ||   * refactored for better readability, easier to upgrade,
// || Version 2.1, 19th April 2010
// || Version 2.2, 19th April 2010 
// ||   * downgrading to glyphs rather than buttons and separate code
// ||


public class ActionsHUD : MonoBehaviour
{
	// we use a singleton model for efficiency
	public static ActionsHUD instance;

	public Texture2D middle_label; // the tool tip background picture

	public Rect area = new Rect(0, 0, 0, 0); // area that includes the glyphs, not scaled to the skin (in case it's scaled smaller)
	public Texture2D[] ActiveGlyphs; // pictures for glyphs
	public Texture2D[] InactiveGlyphs;

	public int State = 0; // the current actions available

	public GUISkin guiSkin;

	public void DrawGlyph(int index, int state, int x, int y, Rect area, object tool_tip) {
		area.x = x; area.y = y; // where the glyph will be placed

		// set the glyph to use
		Texture2D glyph;
		if  ( (State & state) != state ) 
			glyph = InactiveGlyphs[index]; 
		else
			glyph = ActiveGlyphs[index];

		if (GUI.Button(area, new GUIContent(glyph, (string)tool_tip), "Label")) 
				gameObject.BroadcastMessage( "PerformAction" , state );     
	}

	public void OnGUI()
	{
		GUI.skin = guiSkin;

		Rect small_area = new Rect(0, 0, area.width * 0.36f, area.height * 0.36f); // smaller glyph size

		GUI.BeginGroup(area); // begin group to position where we want all of the glyphs
		DrawGlyph( 0 , (int)eAvailableActions.Look, 0, (int)(area.height * 0.32f), small_area, "Look at" ); // add the investigate option
		DrawGlyph( 1 , (int)eAvailableActions.Interact, (int)(area.width * 0.32f), 0, small_area, "Touch/pick up" ); // add the interaction option
		DrawGlyph( 2 , (int)eAvailableActions.SpeakTo, (int)(area.width * 0.64f), (int)(area.height * 0.32f), small_area, "Talk to" ); // add the speak option

		GUI.EndGroup();

		// draw the tooltip if available
		GUI.Label(new Rect(50, 50, 100, 100), middle_label);
		GUI.Label(new Rect(49, 52, 100, 100), GUI.tooltip);

	}

	public void SetState(int to)
	{
		State = to;
	}

	// actions are HUD for the actions available
	public void Main()
	{
		instance = GetComponent<ActionsHUD>();
	}

}

public class crActions : MonoBehaviour {
	//currently might not be in the right location, but just trying to split this into classes

	private int Actions = 0;

	//equivalent of PopHUD actions -- states changeable from the editor
	public bool CanCollect = false;
	public bool CanSpeakTo = false;
	public bool CanInteractWith = false;
	public bool CanInvestigate = false;
	public bool talked = false;
	public Texture2D touch_cursor;   // Custom cursors from 2D images
	public Texture2D talk_cursor;

	public bool closeEnough = false; // internal

	private object cursorImage;
	private bool change_cursor = false;

	private bool mouse_click = false;

	private bool hasFocus = false;
	private object FPC;
	private object mouseLook;

	private bool first_mouse_over = true;

	private string buttonText = "Start \nSession";
	private bool at_beginning = true;
	
	public GUISkin guiskin;

	public void Start()
	{
		//update at the start 
		UpdateState();
	}

	public int UpdateState()
	{
		// this function updates the actions that the player is able to do with this object
		// this is so that PopHUD doesn't need to know what the object is, or what actions it's able to do
		
		int state = 0; // the default state

		if (CanCollect)
			state = state | (int)eAvailableActions.Collect ; // add grab option
		if (CanSpeakTo)
			state = state | (int)eAvailableActions.SpeakTo ; // add speak to option
		if (CanInteractWith)
			state = state | (int)eAvailableActions.Interact ; // add interact with option
		if (CanInvestigate)
			state = state | (int)eAvailableActions.Look ; // add investigate option

		Actions = state; // save this state for later (not strictly needed, but might be useful
		return Actions; // return the state to whoever asked for it
	}

	public void HasFocus(bool setTo)
	{
		hasFocus = setTo;
	}
	
	public bool HasAction(eAvailableActions action)
	{
		int pass = (int)action;
		return ((Actions & pass) == pass);
	}

	public void OnMouseOver()
	{
	}

	public void OnMouseExit()
	{
	}

	public void OnMouseDown()
	{
		// handle mouse clicks
		mouse_click = true;

		if (  HasAction(eAvailableActions.Interact) && gameObject.GetComponent<Renderer>().enabled) // default is interact
		{	PerformAction((int)eAvailableActions.Interact);
		
		}
		if (HasAction(eAvailableActions.SpeakTo)) // too ask the doctor to speak to it, forces speaking
			PerformAction((int)eAvailableActions.SpeakTo);

	}
	
	public void OnGUI()
	{
		GUI.skin = guiskin;

		if (change_cursor)
		{
			Vector3 mouse_pos = Input.mousePosition;
			Texture cursorTexture = (Texture)cursorImage;
			GUI.Label(new Rect(mouse_pos.x, Screen.height - mouse_pos.y, cursorTexture.width, cursorTexture.height), cursorTexture);
		}
		if (at_beginning && GUI.Button (new Rect (Screen.width / 2 - 90 , Screen.height/2 - 65, 180, 130), buttonText))
                {
                    
                    at_beginning = false;
                    Behaviour blur = (Behaviour)Camera.main.gameObject.GetComponent("BlurEffect");
                    blur.enabled = false; 
                    if (HasAction(eAvailableActions.SpeakTo)) // too ask the doctor to speak to it, forces speaking
                		PerformAction((int)eAvailableActions.SpeakTo);
                    
                 }
	}
	public void ShowRestart()
	{
		at_beginning = true;
		buttonText = "Restart \nSession";
		Behaviour blur = (Behaviour)Camera.main.gameObject.GetComponent("BlurEffect");
		blur.enabled = true;

	}
	public void PerformAction(int state)
	{	
		print(Actions);
		// handles the basic actions that an object can have
		// called from either PopHUD, or from the mouse-click.

		if ( ( Actions & state) == state ) // shows one of the actions, depending on what actions are available.
		{		
			switch (state)
			{
				case (int)eAvailableActions.Look:
					gameObject.BroadcastMessage("Investigate", mouse_click);
					break;
				case (int)eAvailableActions.Interact:
					gameObject.BroadcastMessage("Interact", mouse_click);
					break;
				case (int)eAvailableActions.SpeakTo:
					gameObject.BroadcastMessage("SpeakTo", mouse_click);
					print("speaking");
					break;
				case (int)eAvailableActions.Collect:
					gameObject.BroadcastMessage("Collect", mouse_click);
					break;
			}	
		}
	}

	public void Update()
	{
		
		if (Input.GetMouseButton(1))
		{
			change_cursor = false;
		}

		if (Input.GetKeyDown(KeyCode.Tab))
		{
			change_cursor = false;
		}
	}
	public void Main()
	{
	}
}

public class crPlayer : MonoBehaviour {
	
	public ActionsHUD actionHUD;

	private Collider[] NearItems;
	private List<Collider> ItemsInView = new List<Collider>();
	private int LastCount = -1;
	private int LookingAt = 0;
	private crActions CurrentItem;
	//currently like PopHUD, might need changing
	public float interactDistance = 1.5f; // how far away do we need to be to interact with objects?
	public float LookAngle = 30; //what range are items visible in front?

	private bool talked = false;

	

	public void Start()
	{
		actionHUD = GetComponent<ActionsHUD>();
	}

	public void CalculateActionState()
	{
		// set the state for the action HUD,
		// based on the current highlighted object

		int state;

		if (CurrentItem) // if there is a current item, set it based on what is available
			state = CurrentItem.UpdateState(); 
		else // otherwise it has nothing available
			state = 0; 

		// set the state overall by sending it to the Hud
		actionHUD.SetState (state);		
	}

	public void TestItemsInView()
	{	
		Vector3 toItem;
		Vector3 lookat;
		float angle;
		Vector3 pos1;
		Vector3 pos2;

		foreach ( Collider item in ItemsInView)
		{
			pos1 = new Vector3( item.transform.position.x, 0, item.transform.position.z);
			pos2 = new Vector3(transform.position.x, 0 , transform.position.z);
		
			toItem = pos1 - pos2; // position relative to the player
			lookat = transform.forward; // which way is the player looking
			angle = Vector3.Angle(toItem, lookat); // how much rotation is needed to face the plyer towards the object
	
			// check if the angle is within a LookAngle on each side
			if ( angle < LookAngle && angle > - LookAngle) 
			{
				LastCount = -1; break; // forces the player to update which thing it's looking at
			}
		}
	}

	public void UpdateActionHUD()
	{
		Vector3 toItem;
		Vector3 lookat;
		float angle;
		Vector3 pos1;
		Vector3 pos2;
		
		NearItems = Physics.OverlapSphere (transform.position, interactDistance); // get list of nearby objects within the interaction distance
		
		// LastCount stays -1, so the nearby items are checked on every call
		if (NearItems.Length != LastCount)
		{
			ItemsInView.Clear();

			foreach ( Collider item in NearItems)
			{
				pos1 = new Vector3( item.transform.position.x, 0, item.transform.position.z);
				pos2 = new Vector3(transform.position.x, 0 , transform.position.z);
				toItem = pos1 - pos2; // position relative to the player
				lookat = transform.forward; // which way is the player looking
				angle = Vector3.Angle(toItem, lookat); // how much rotation is needed to face the plyer towards the object

				// check if the angle is within a LookAngle on each side
				if ( angle < LookAngle && angle > - LookAngle) 
				{
					crActions cra = item.transform.gameObject.GetComponent<crActions>(); // get the item information
	
					if (cra != null)
						ItemsInView.Add(item); // add to list of items in view
				}

			}// endfor
						
			// movement to another object, so need to recalculate which is closest
			if (! LookingAtSameObject() ) 
				LookAtClosestItem(); // look at the closest item
		}
	}

	public bool LookingAtSameObject()
	{
		if (CurrentItem) // if we have another item that's selected
		{
			foreach ( Collider item in ItemsInView)
			{
				crActions cra = item.transform.gameObject.GetComponent<crActions>();

				if ( cra == CurrentItem)
					return true; // we're still looking at the same one

			}
		}
		return false; //otherwise not looking at the one that's coming up
	}

	public void LookAtClosestItem()
	{
		//from array of items in view, picks the closest
		float dist = Mathf.Infinity; // set out distance to infinity , so that anything should be closer
		float itemDist;
		int index = 0;
		int closest = 0;

		// if no items, clear the look at item
		if (ItemsInView.Count == 0)
			LookAtItem(-1); 
		else
		{
			foreach (Collider item in ItemsInView) // check the distance of everything and find the closest
			{
				itemDist =  (item.transform.position - this.transform.position).sqrMagnitude;
				
					if ( itemDist < dist)
					{	
						closest = index;
						dist = itemDist;
					}
					index++;
			}
			LookAtItem(closest); // look at the closest item, in previous test 
		}
	}

	public void LookAtItem(int lookat) // code that should be called when we select an item to interact with
	{
		crActions lastItem = CurrentItem;

		if (lastItem)
			lastItem.HasFocus(false); // take focus off the last item

		LookingAt = lookat; // set the new focus

		if (lookat < 0)
			CurrentItem = null;
		else
		{
			CurrentItem = ItemsInView[LookingAt].transform.gameObject.GetComponent<crActions>();

			CurrentItem.HasFocus(true);
		}

		// recalculate which actions available.
		CalculateActionState();
	}

	public void Update()
	{
		UpdateActionHUD();
		GetTalking();
		TestForKeyPress();

		if (CurrentItem)
			CurrentItem.closeEnough = true;

	}

	public void GetTalking()
	{
		if (actionHUD.State == 0 )
			return;

		if (CurrentItem)
		{	
			if (!CurrentItem.talked)
			{
				CurrentItem.PerformAction((int)eAvailableActions.SpeakTo); // talk, want to do every frame
				CurrentItem.talked = true;
			}
		}		
		
	}

	public void PerformAction(int which)
	{
		if (CurrentItem)
			CurrentItem.PerformAction(which);
	}


	public void TestForKeyPress()
	{
		// if we're not looking at anything, then return
		if (actionHUD.State == 0 )
			return;	
		
		if (CurrentItem)
		{

			if ( Input.GetKeyDown("j"))
				CurrentItem.PerformAction((int)eAvailableActions.Look);
		
			if ( Input.GetKeyDown("i"))
				CurrentItem.PerformAction((int)eAvailableActions.Interact);

			if ( Input.GetKeyDown("l"))
				CurrentItem.PerformAction((int)eAvailableActions.SpeakTo);	

			if ( Input.GetKeyDown("k"))
				CurrentItem.PerformAction((int)eAvailableActions.Collect);		


		}//endif
	}

	public void Main()
	{
	}
}

 
public class start_dialogue : MonoBehaviour {

	// this page starts the dialogue for the characters

	// attached to the doctor 

	public crActions talking_to; // this character will be talking to us

	public void Start () {
	

	}

	public void Main()
	{
	}

}
