using UnityEngine;

//Would be better as a bit fiddled global flag variable
public enum eAvailableActions { None=0, Look=1, Interact=2, SpeakTo=4, Collect=8 }
