/*
 * A component with no behavior of its own that only carries a shared static reference.
 */
using UnityEngine;
								
namespace CrazyMinnow.SALSA 
{
	public class RandomEyes2DGizmo : MonoBehaviour 
	{ 
		public static RandomEyes3DGizmo instance;
	} 
}
