/*
 * Links an Omosa_teldaza_dialogue on the same object to the rest of the scene. SpeakTo and
 * Interact put the game into Dialogue mode and start it. ProcessKeys receives space-separated
 * commands whose first token picks an action. Actions include freezing the walker, recording task
 * progress in PlayerPrefs, adding tasks, asking for typed answers, moving characters and starting
 * a scene change. OnGUI shows the answer box and draws the black fade, and two coroutines post
 * answers and play-time data to a web server.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class OmosaTeldazaActions : MonoBehaviour
{
	public Texture2D whiteTexture;
	private object dropoff_name;
	
	private float alphaFadeValue = 0;
	private bool fadeOut = false;
	private bool fadeIn = false;

	private Omosa_teldaza_dialogue dlg;
	
	private bool response = false;
	private string answer = string.Empty;
	private string stringToEdit = string.Empty;
	
	public GUISkin guiSkin;
	
	private GameObject Gui;
	private taskList taskList;
	
	private GameObject FPC;
	private Behaviour FPCWalker;
	
	private bool isLoading;
	
	// Use this for initialization
	public virtual void Start()
	{
		dlg = (Omosa_teldaza_dialogue)GetComponent(typeof(Omosa_teldaza_dialogue));
	}
	
	public virtual void Awake()
	{
		// Both objects are looked up by name, so the scene must contain them; otherwise
		// GetComponent is called on null and Awake throws.
		Gui = GameObject.Find("GUI");
		taskList = (taskList)Gui.GetComponent("taskList");
		
		FPC = GameObject.Find("FirstPersonController");
		FPCWalker = (Behaviour)FPC.GetComponent("FPSWalker");
	}
	
	public virtual void SpeakTo(object mouse)
	{
		if (dlg)
		{
			// Exiting is blocked while talking; endconvo and the end-of-dialogue path in OnGUI
			// turn it back on.
			taskList.exit_enabled = false;
			
			Globals.playMode = ePlaymode.Dialogue;
			dlg.enabled = true;
			dlg.StartDialogue(Globals.MainKeys, (bool)mouse);
		}
	}
	
	public virtual void Interact(object mouse)
	{
		if (dlg)
		{
			Globals.playMode = ePlaymode.Dialogue;
			dlg.enabled = true;
			dlg.StartDialogue(Globals.MainKeys);
		}
	}
	
	/// <summary>
	/// Commands other than the listed ones are ignored. Those that read tokens[1] (textbox,
	/// control, goto, talked, move_path) need a second token, or indexing throws.
	/// </summary>
	public virtual void ProcessKeys(string @params)
	{
		var tokens = @params.Split(' ');
		var user = PlayerPrefs.GetString("current_user");
		
		switch (tokens[0])
		{
		
			case "start_lab":
				PlayerPrefs.SetInt("Talk to Alan in the research lab : " + user, 1);
			break;
			
			case "end_lab":
				StartCoroutine(sendEmail(PlayerPrefs.GetString("current_user")));
			break;
			
			case "startconvo":
				FPCWalker.enabled = false;
			break;
			
			case "endconvo":
				FPCWalker.enabled = true;
				
				taskList.exit_enabled = true;
			break;
			
			// Only stores the question key; OnGUI then shows the text box until the player submits
			// a non-empty answer.
			case "textbox":
				response = true;
				answer = tokens[1];
			break;
			
			case "control":
				StartCoroutine(submitValue(tokens[1]));
			break;
			
			// Only starts the fade; OnGUI loads the scene once the overlay is fully opaque.
			case "goto": // Fade out, then load the research lab
				fadeOut = true;
				dropoff_name = "dropoff_" + tokens[1];
			break;
			
			// Each case marks one task as done under the key "task text : user" and queues the
			// next task or tasks, each with its target's transform.
			case "talked":
				switch (tokens[1])
				{
				    case "alan":
				    	PlayerPrefs.SetInt("Talk to Alan : " + user, 1);
				    	taskList.AddTask("Talk to woman at village entrance", GameObject.Find("Yana").transform);
				    break;
				    
				    case "hunter":
				    	PlayerPrefs.SetInt("Talk to woman at village entrance : " + user, 1);
				    	taskList.AddTask("Talk to your colleague Jennifer", GameObject.Find("Village/Jennifer").transform);
				    break;
				    
				    case "jennifer":
				    	PlayerPrefs.SetInt("Talk to your colleague Jennifer : " + user, 1);
				    	taskList.AddTask("Watch the video on Jennifer's laptop", GameObject.Find("lappy").transform);
				    	taskList.AddTask("Talk to the village elder", GameObject.Find("Village/Omeweye").transform);
				    break;
				    
				    case "elder":
				     	PlayerPrefs.SetInt("Talk to the village elder : " + user, 1);
				    	taskList.AddTask("Report back to Alan", GameObject.Find("Alan_talk").transform);
				    break;
				    
				    case "alan2":
				     	PlayerPrefs.SetInt("Report back to Alan : " + user, 1);
				    break;
				}
			break;
			
			// Removes the blocking object, then walks this object along its path.
			case "move_once":
				var destroy_village = GameObject.Find("villageBlock");
				Destroy(destroy_village);
			
				var alan_anim = (Alan_animation)GetComponent("Alan_animation");
				alan_anim.WalkPath(transform, "AlanPos", 1, 1);
			break;
			
			// Unlike move_once, the walker is the object named by tokens[1], not this one.
			case "move_path":
				var pos_start = GameObject.Find(tokens[1]);
			
				var alan_anim2 = (Alan_animation)pos_start.GetComponent("Alan_animation");
				alan_anim2.WalkPath(pos_start.transform, "AlanPos", 2, 3);
			break;
		}
	}
	
	public virtual void OnGUI()
	{
		GUI.depth = 0;
		GUI.skin = guiSkin;
		
		if (response) // We require a response from the user
		{	
			var inputRect = new Rect(Screen.width / 2 - 285, Screen.height - 350 + 177, 575, 100);
			stringToEdit = GUI.TextArea(inputRect, stringToEdit);
			
			if (GUI.Button(new Rect(Screen.width / 2 - 30, Screen.height - 350 + 170 + 115, 60, 25), "OK"))
			{
				if (!System.String.IsNullOrEmpty(stringToEdit))
				{
					// StartCoroutine runs submitValue up to its first yield at once, so the typed
					// text is already in the form before the next line clears it.
					StartCoroutine(submitValue(answer));
					
					stringToEdit = string.Empty;
					
					response = false;
					
					// Submitting also advances the dialogue, and if that was the last line, the
					// dialogue is closed here the same way its Update would close it.
					dlg.DialogueHUD.Speak();
				
					if (dlg.DialogueHUD.HasEnded())
					{
						taskList.exit_enabled = true;
						dlg.OnDialogueEnded();
					}
				}
			}
		}
		
		// Handles the fade to black
		if (fadeOut)
		{
			// The overlay's alpha rises by dt/5 each call, so it turns opaque after about 5
			// seconds; the scene is then loaded and the fade-in starts from 1.
			if (alphaFadeValue >= 1)
			{
				// This is where we load the next scene
				GUI.Label(new Rect(Screen.width / 2 - 225, Screen.height / 2 - 60, 400, 70), "Loading...");
				Application.LoadLevel("research_lab");
				alphaFadeValue = 1.0f;
				fadeOut = false;
				fadeIn = true;
			}
			else
			{
				alphaFadeValue += Time.deltaTime / 5;
			}
			
			GUI.color = new Color(0, 0, 0, alphaFadeValue);
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), whiteTexture);
		}
		
		// Handles the fade to scene after the black
		if (fadeIn)
		{
			// The fade-in falls by dt/6, so it takes about 6 seconds to clear.
			if (alphaFadeValue <= 0) // If this thing is fully transparent
			{
				alphaFadeValue = 0;
				fadeIn = false;
			}
			else
			{
				alphaFadeValue -= Time.deltaTime / 6;
			}
			
			GUI.color = new Color(0, 0, 0, alphaFadeValue);
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), whiteTexture);
		}
	}
	
	public virtual IEnumerator submitValue(object question) // Coroutine that posts the answer to the server
	{
		WWWForm form = new WWWForm();
		
		// For this question key the stored answer is replaced with "N/A", whatever was typed.
		if (object.Equals(question, "Condition5"))
			stringToEdit = "N/A";
		
		form.AddField("question", (string)question);
		form.AddField("answer", stringToEdit); // This is the user's response
		
		var username = PlayerPrefs.GetString("current_user");
		form.AddField("username", username);
		
		// The condition comes from PlayerPrefs under the username plus "_condition", so it is
		// empty if nothing was stored.
		var condition = PlayerPrefs.GetString(username + "_condition");
		
		form.AddField("condition", condition);
		
		// Send these variables to the PHP script!
		var download = new WWW("http://vworlds.example/SMR/OmosaTeldaza.php", form);
		
		// Waits for the request to finish; the response is not read.
		yield return download;
	}
	
	public virtual IEnumerator sendEmail(object user) // Simple email of play time
	{
		WWWForm form = new WWWForm();
		form.AddField("username", (string)user);
		// The start time is read from PlayerPrefs under the user plus "_starttime", and the query
		// flag marks this post apart from answer posts.
		form.AddField("starttime", PlayerPrefs.GetString(user + "_starttime"));
		
		var send_email = new WWW("http://vworlds.example/SMR/OmosaTeldaza.php?send_email=1", form);
	
		yield return send_email;
	}
}
