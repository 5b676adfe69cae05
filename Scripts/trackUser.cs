using UnityEngine;

/// <summary>
/// On the Player: the items collected, each an Array of [time, label].
/// </summary>
public class trackUser : MonoBehaviour
{
	public UnityScript.Lang.Array inventory_items = new UnityScript.Lang.Array();
}
