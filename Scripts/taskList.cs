using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's tasks, on the "GUI" object: each a name and the Transform it points at, in the
/// order added. exit_enabled says whether the player may leave.
/// </summary>
public class taskList : MonoBehaviour
{
	public bool exit_enabled = true;
	public List<string> taskNames = new List<string>();
	public List<Transform> taskTargets = new List<Transform>();

	public virtual void AddTask(string name, Transform target)
	{
		taskNames.Add(name);
		taskTargets.Add(target);
	}
}
