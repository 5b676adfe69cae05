/*
 * Starts conversations when the player inspects or uses an object, and handles the collect
 * messages that dialogue key actions send back. Investigate and Interact put the game into
 * Dialogue mode, enable the attached DialogueType3 component and start it with the shared
 * Globals.MainKeys and this object's start index. ProcessKeys receives the text that
 * _crDialogue.Speak broadcasts for key kinds other than + and -. It hides this object and records
 * the collected item twice: under a preference for the current user, and in the player's trackUser
 * inventory.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;


[Serializable]
public class collectActions : MonoBehaviour
{
	
	//Holds our dialogue component to activate it when required...
	
	private DialogueType3 dlg;

	/// <summary>
	/// Start index passed to the dialogue by Investigate; interactIndex does the same for Interact.
	/// </summary>
	public int inspectIndex;
	public int interactIndex;

	public void Start()
	{
		// Cached here for Investigate and finish; Interact looks the component up again on each
		// call.
		dlg = (DialogueType3)GetComponent(typeof(DialogueType3));
	}
	
	public void Investigate(System.Object mouse)
	{
		if (dlg)
		{
			Globals.playMode = ePlaymode.Dialogue;
			dlg.enabled = true;
            dlg.StartDialogue(Globals.MainKeys, inspectIndex);
		}
	}
	
	/// <summary>
	/// Does nothing when no DialogueType3 component is attached.
	/// </summary>
	public void finish()
	{
		if (dlg)
			dlg.OnDialogueEnded();
	}

	public void Interact(System.Object mouse)
	{
		dlg = (DialogueType3)GetComponent("DialogueType3");
       
		
		if (dlg)
		{
			Globals.playMode = ePlaymode.Dialogue;
			dlg.enabled = true;
			print("enabling");
            // mouse must hold a boxed bool, since it is cast and passed as the third argument.
            dlg.StartDialogue(Globals.MainKeys, interactIndex, (bool)mouse);
		}
	}

	public void ProcessKeys(String @params)
	{
		// The message is "kind name value". A key with kind collect, name ecologist and value
		// bookCharlieNotes gives the tokens collect, ecologist and bookCharlieNotes, and stores
		// the time under the user's -ecologist_notes preference.
		var tokens = @params.Split(' ');
		
		switch (tokens[0])
		{
			case "collect":
			
			    GameObject go = GameObject.FindWithTag ("Player");
				trackUser tracker = (trackUser)go.GetComponent("trackUser");
        
				switch(tokens[1])
				{
				case "ecologist":
                    // The object is hidden before the item is matched, so an unlisted item name
                    // still hides it but records nothing.
                    transform.gameObject.renderer.enabled = false;
					switch (tokens[2])
					{
					case "bookCharlieNotes":
                        // Stores the whole seconds since start, under a key prefixed with the
                        // current user name.
                        PlayerPrefs.SetInt(PlayerPrefs.GetString("current_user")+"-ecologist_notes", (int)Time.time);
                        UnityScript.Lang.Array collect_notes = new UnityScript.Lang.Array(new System.Object[] { Time.time, "ecologist notes" });
                        tracker.inventory_items.Push(collect_notes);
						break;
					case "clipboard_tree_ring_data":
                        PlayerPrefs.SetInt(PlayerPrefs.GetString("current_user") + "-tree_ring_data", (int)Time.time);
                        UnityScript.Lang.Array collect_ring_data = new UnityScript.Lang.Array(new System.Object[] { Time.time, "tree ring data" });
                        tracker.inventory_items.Push(collect_ring_data);
						break;
					}
						break;
				
				case "climatologist":
                    transform.gameObject.renderer.enabled = false;
					switch (tokens[2])
					{
					case "bookZafirahNotes":
                        PlayerPrefs.SetInt(PlayerPrefs.GetString("current_user") + "-climatologist_notes", (int)Time.time);
                        UnityScript.Lang.Array collect_notes2 = new UnityScript.Lang.Array(new System.Object[] { Time.time, "climatologist notes" });
                        tracker.inventory_items.Push(collect_notes2);
						break;
					case "rain_data":
                        PlayerPrefs.SetInt(PlayerPrefs.GetString("current_user") + "-rain_data", (int)Time.time);
                        UnityScript.Lang.Array collect_data = new UnityScript.Lang.Array(new System.Object[] { Time.time, "rainfall data" });
                        tracker.inventory_items.Push(collect_data);
						break;
					}
					break;
				
				case "village":
                    transform.gameObject.renderer.enabled = false;
					switch (tokens[2])
					{
					case "fieldNotes":
                        PlayerPrefs.SetInt(PlayerPrefs.GetString("current_user") + "-village_field_notes", (int)Time.time);
                        UnityScript.Lang.Array collect_notes3 = new UnityScript.Lang.Array(new System.Object[] { Time.time, "village field notes" });
                        tracker.inventory_items.Push(collect_notes3);
                        break;
					}
					break;
				}
			
				break;
	
		}
	}
}
