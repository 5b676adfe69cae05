using UnityEngine;

/// <summary>
/// Defines an enumeration of screen sides, with no repetition
/// </summary>
public enum eScreenSide { Left=0, Right, Bottom, Top }
