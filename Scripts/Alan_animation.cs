using UnityEngine;
using System.Collections;

/// <summary>
/// Walks a character, over the frames, to the objects named prefix+first ... prefix+last in turn.
/// </summary>
public class Alan_animation : MonoBehaviour
{
	public float speed = 2f;

	public virtual void WalkPath(Transform who, string prefix, int first, int last)
	{
		StartCoroutine(Walk(who, prefix, first, last));
	}

	IEnumerator Walk(Transform who, string prefix, int first, int last)
	{
		for (int i = first; i <= last; i++)
		{
			Vector3 target = GameObject.Find(prefix + i).transform.position;
			while (who.position != target)
			{
				who.position = Vector3.MoveTowards(who.position, target, speed * Time.deltaTime);
				yield return null;
			}
		}
	}
}
