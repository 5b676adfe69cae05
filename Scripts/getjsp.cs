/*
 * Draws a label and a button; the button fetches a PHP page from the folder hosting the player and
 * shows the reply in the label. Save_Answer posts a question id and an answer id as form fields
 * and logs the server's reply. Start sets a fibre advice prompt in labeltext and loads the
 * stoolchart texture from Resources.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Start and OnGUI also run in the editor outside play mode.
/// </summary>
[ExecuteInEditMode()]
public class getjsp : MonoBehaviour
{
	private	String	textbox = "OK";
	public	String[]	t;
	public	String	labeltext;

    public	GUISkin	guiSkin;

	public	int		selGridInt = 0;
	public	String[]	selStrings = new String[] {"Grid 1", "Grid 2", "Grid 3", "Grid 4"};
	public	Texture2D	stoolchart;

	private	bool[]	types = new bool[7];

	public	bool	toggleTxt = false;

    public void Start()
    {
		// Logs the index of "a" in t, or -1 when it is absent.
		int res = Array.IndexOf(t, "a");
		print(res);
		labeltext = "To improve your bowel function you need to eat more fibre in your diet. Do you know what foods are high in fibre?";
		
		stoolchart = (Texture2D)Resources.Load("stoolchart", typeof(Texture2D));
		print(types.Length);
    }
   
    public IEnumerator get_result()
    {
        String url = Application.absoluteURL;
        // Removing the player file name (srcValue) from its absolute URL leaves the hosting
        // folder, which the request is relative to.
        url = url.Replace(Application.srcValue, String.Empty);
        WWW stuff = new WWW(url + "/relative_path_file.php");
        yield return stuff;
        textbox = stuff.text;
    }

    public IEnumerator Save_Answer(System.Object questionID, System.Object answerID) {
		Debug.Log("saving answer: "+questionID+": "+answerID);
        WWWForm saveform = new WWWForm();
        saveform.AddField("questionID", Convert.ToString(questionID));
        saveform.AddField("answerID", Convert.ToString(answerID));
        WWW save_answer = new WWW("portal.example/vworlds/DrEvie/eADVICE_functions.php?SES_ID=10", saveform);
        yield return save_answer;
        Debug.Log(save_answer.text);
    }

    public void OnGUI()
    {
        GUI.skin = guiSkin;

        Rect resrec = new Rect(10, 50, 500, 40);
        Rect btnrect = new Rect(10, 0, 80, 40);
        GUI.Label(resrec, textbox);
        if (GUI.Button(btnrect, "Get stuff"))
        {
            StartCoroutine(get_result());
        }


    }
}
