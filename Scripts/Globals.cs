using UnityEngine;


public class Globals : MonoBehaviour {
	
	public static crGameKeys MainKeys = null; // the dialogue uses the keys to work out which branch of speech to run
	public static ePlaymode playMode = ePlaymode.Playing;
	public GUISkin guiskin;

	public void Start () {
		// initialise the keys -- don't think they need to be static
		MainKeys = new crGameKeys();
		MainKeys.Clear();
	}


	public void Awake()
	{
	}


	public void Main()
	{
	}

}
