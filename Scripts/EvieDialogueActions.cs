using System;
using System.Collections;
using UnityEngine;
using CrazyMinnow.SALSA;

// intended to contain all the actions that the dialogue can potentially call
// could split them up into smaller gameobjects? 

public class EvieDialogueActions : MonoBehaviour {

	public Salsa3D salsa3D;
	private ArrayList caffeine_audio = new ArrayList();
	
	private EvieDialogueStyle dlg; // the dialogue that will be called

	private bool next_speech_bubble = false;
	private bool next_choice  = false;

	private bool playing = true;
	

	public Texture2D progressfg;
	public Texture2D progressbg;
	private int cur_progress;
	private int next_progress;
	private int progress_sections;
	public GUIStyle thisFont;

	private string[] questions;
	private string[] treatments;
	private Texture2D stoolchart;
	private bool[] stoolAnswers;
	private bool[] treatmentAnswers;
	private bool atstart = true;

	public void Awake()
	{
		dlg = GetComponent<EvieDialogueStyle>(); // get the dialogue style if it's available
		InitialiseQuestions();
	}

	public void InitialiseQuestions()
	{
		// probably not the most efficient way, but quick and easy...

		questions  = new string[] { "Yes~No",
					"Less than once a week~Once to three days per week~Four or more days per week~I don't know",
					"My underpants are usually damp~My underpants or pants are usually soaked~Sometimes my underpants are damp and at other times they are soaked",
					"Yes, I wake up by myself to do a wee~No, I don't wake up to do a wee",

					"Yes~No",
					"Less than once a month~More than once a month but less than once a week~One to three nights per week~Four or more nights per week~I don't know",
					"I have always wet at night~I was toilet trained and dry at night for at least 6 months before I started to wet at night~I don't know"
					,
					"My underpants or night clothes are usually damp~My underpants and bed or pullups are usually soaked~Sometimes my pants are damp and at other times they are soaked",
					"Yes, I normally wake up after I wet my bed~Sometimes I wake up after I wet my bed~No, I sleep through the night even if I have wet my bed",

					"1-3 times per day~4-7 times per day~more than 7 times per day~I don't know",
					"Yes~No~I don't know", //stronger urge to wee
					"Yes~No~I don't know", // only small amounts sometimes
					"The wee comes out all in one go~Sometimes the wee slows or stops and then start again~I don't know", // wee starts again
					"Yes, sometimes or all the time~No,never~I don't know", // hold on squat
					
					"I do a poo every day~3-6 times per week~Less than 3 times a week~I don't know",
					//stool passage (hard and large)
					"Yes, sometimes~No,never~I don't know",
					//Passage of medium size, well formed, passes easily (optimal stool)
					//Soft blobs, with clear cut edges (passed readily)
					"Yes, sometimes~No,never~I don't know",
					//Mushy consistency, ragged edge (diarrhoea)
					//pasty, semi-liquid, mushy stool (diarrhoea
					"Yes, sometimes~No,never~I don't know",
					//watery stool with no solid pieces; entirely liquid
					"Yes~No~I don't know",
					// have you ever withheld passing a stool, even though you want to or feel the urge
					"Yes~No~I don't know",
					//(painful) constipation

					//drinks
					"less than 500mL (less than 2 cups a day)~500mL - 1000mL (between 2-4 cups a day)~1000mL - 1500mL (between 5-6 cups a day)~1500mL - 2000mL (between 7-8 cups a day)~2000mL - 3000mL (between 9-12 cups a day)~over 3000mL (more than 12 cups)",
					"Less than 2-3 pieces of fruit and 2-3 serves of vegetables per day~At least 2-3 pieces of fruit and 2-3 serves of vegetables per day~I don't know",// a lot of fruit
					"Once per week or less~More than once per week~I don't know"};
					//high fibre cereal/bread

		treatments = new string[] {"I have tried no previous treatments",
					"I have tried waking up during the night to pass urine",
					"I have tried bedwetting alarm training (bell and pad alarm on the bed, or body worn alarms in their pants/pull ups)",
					"Medication - Minirin (nasal spray, tablets or melts)",
					"Medication - anticholinergic medications (Urocarb, Ditropan, Oxytrol Patches, Detrusitol)",
					"Medication - Endep or Tofranil",
					"Medication - other or unknown",
					"Other (please specify)"};
		
		treatmentAnswers = new bool[] {false, false, false,  false, false,  false, false, false};

	}

	public void SpeakTo()
	{
		// dr evie says hi
		if (dlg)
		{
			Globals.playMode = ePlaymode.Dialogue;
			dlg.enabled = true;
			if (dlg.DialogueHUD.dialogueFiles != null && dlg.DialogueHUD.dialogueFiles.Length > 0)
				dlg.DialogueHUD.FileName = dlg.DialogueHUD.dialogueFiles[0]; // a session starts at the first file
			dlg.StartDialogue(Globals.MainKeys);
		}
	}

	public void Salsa_OnTalkStatusChanged(SalsaStatus status)
	{
		// dr evie has stopped talking, so we should hide the speech bubble
		if (next_speech_bubble && !status.isTalking)
			dlg.DialogueHUD.Speak();
	}

	private static object ItemAt(object source, int index)
	{
		string text = source as string;
		if (text != null)
			return text[index];
		return ((IList)source)[index];
	}

	public IEnumerator SaveAnswer(object answer)
	{
		// takes the question and answer ids that come from a button press,
		// and sends them to the server
		string questionID = Convert.ToString(ItemAt(answer, 0));
		string answerID = Convert.ToString(ItemAt(answer, 1));

		Debug.Log("saving answer: " + questionID + ": " + answerID);

		WWWForm form = new WWWForm();
		form.AddField("questionID", questionID);
		form.AddField("answerID", answerID);

		WWW save_answer = new WWW("https://survey.example/vworlds/DrEvie/eADVICE_functions.php", form);
		yield return save_answer;
	}

	public void ProcessKeys(string @params)
	{
		// ProcessKeys handles the special parameters passed into the EvieDialogueActions
		// This function has copied from the parameters in the Evie.dlg file (tasks) from eADVICE
		// Many of the values aren't used, but are needed to show how different questions are displayed to
		// the user.
 
		string[] keys = @params.Split(' '); // split on spaces

		// reset some flags
		dlg.DialogueHUD.displayFormItem = false;
		dlg.DialogueHUD.displaySingleAnswer = false;
		dlg.DialogueHUD.displayMultipleAnswer = false;

		switch (keys[0])
		{
			//not currently used, but could make the play pause until finished
			case "play_audio":
				// play the audio that's at the place given

				// have to move to question_speechbubbles (vs question_audio), so that the UI shows up correctly
				dlg.DialogueHUD.currentQuestionNum = keys[1] + "_" + keys[2];

				string audio_loc = "audio_files/" + keys[1] + "/" + keys[1] + keys[2];
				AudioClip clip = Resources.Load(audio_loc, typeof(AudioClip)) as AudioClip;
				if (clip)
				{
					salsa3D.SetAudioClip(clip);
					salsa3D.Play();
					playing = true;
				}
				else
					playing = false;
				
				break;

			// not really used, but some parameters have been removed here, which has
			// made this split processing possible
			case "display_next":
				// display the next speechbubble in this case

				if (keys[1] == "audio")
				{	
					next_speech_bubble = true;
					next_choice = false;
					dlg.DialogueHUD.displaychoice = false;
				
				}
				else if (keys[1] == "choice")
				{ // choices do a callback when they're finished, so don't force to go through.
					next_speech_bubble = true;
					dlg.DialogueHUD.displaychoice = true;
				}
				else // for the sleep case, we don't do anything
				{
					next_speech_bubble = false;
					dlg.DialogueHUD.displaychoice = false;
				}
				
				break;
			//draws a progress bar with the number of sections in the bar

			//NB - In the original eADVICE script, many more questions were shown, which required quite a complicated
			// process to identify what the audio path for the question was.
			//Only partial functionality required for Dr Evie project, so have simplified the parameters/code.

			case "numchoices":
				
				next_progress = cur_progress = 0;
				progress_sections = int.Parse(keys[1]);
			
			//display the number of choices
			break;

			case "choicenum":
				// current question in the list
				
				next_progress = int.Parse(keys[1]);
				cur_progress = next_progress-1;
			break;

			//sets up the questions to use and ensures the required flag is set
			case "showquestion":

				string value = questions[int.Parse(keys[1])-1]; //minus 1 due to staring from 0 with the array
				string[] items = value.Split('~');

				dlg.DialogueHUD.displayFormItem = true;
				dlg.DialogueHUD.displaySingleAnswer = true;
				dlg.DialogueHUD.displayQuestion = items;

				break;
			case "showcheckbox":

				dlg.DialogueHUD.displayFormItem = true;
				dlg.DialogueHUD.displayMultipleAnswer = true;
				// split on whether it's a multiple -choice with an image or not
				if (keys[1] == "chart")
				{
					dlg.DialogueHUD.displayImage = Resources.Load("stoolchart", typeof(Texture2D)) as Texture2D;
					dlg.DialogueHUD.checkboxAnswers = new bool[] {false, false, false, false, false, false, false}; // check boxes
				}
				else if (keys[1] == "treatment")
				{
					dlg.DialogueHUD.displayQuestion = treatments;
					dlg.DialogueHUD.checkboxAnswers = treatmentAnswers;
					dlg.DialogueHUD.displayImage = null; // check boxes
				
				}//endif

				break;
			
		} // endswitch
	}// endprocess keys
	
	public void OnGUI()
	{
	}

	public void Update()
	{
		// callback for return key in choice boxes
		
		if (!dlg.DialogueHUD.HasEnded() )
			{	atstart = false;

				//if the current node is a chocie, enter or return displays the speech bubble, arrows choose another choice
				if ( dlg.DialogueHUD.currentIsChoice())
				{
					if (Input.GetKeyDown("return"))
					{
						dlg.DialogueHUD.Speak();
						if (dlg.DialogueHUD.HasEnded())
							dlg.OnDialogueEnded();
					}// endif
					if (Input.GetKeyDown("up"))
						dlg.DialogueHUD.OptionPrevious();

					if (Input.GetKeyDown("down"))
						dlg.DialogueHUD.OptionNext();
				}//endif
				else {

						if ( Input.GetKeyDown("return") || Input.GetMouseButtonDown(0)) // forward
							{
							//no audio being played, so it's fine to continue
							if (!playing)
							{
								dlg.DialogueHUD.Speak();
							if (dlg.DialogueHUD.HasEnded())
								dlg.OnDialogueEnded();
							}
						}//endif return key
					
					}//endelse
			}//endif isn't about to start
		else if (!atstart) // this is a dirty fix to make the dialogue work correctly
		{
				salsa3D.Stop();
				dlg.OnDialogueEnded();
				atstart = true;

		}//endif
		
		
	}//end update

	public void Main()
	{
	}

}
