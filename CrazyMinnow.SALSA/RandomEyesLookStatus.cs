/*
 * Plain data carrier for a look: source object, position, blend speed and range of motion.
 */
using System;
using UnityEngine;

namespace CrazyMinnow.SALSA
{
	public class RandomEyesLookStatus {
		public UnityEngine.Object instance {get; set;}
		public RandomEyesLook.Position lookPosition {get; set;}
		public float blendSpeed {get; set;}
		public float rangeOfMotion {get; set;}
	}
}
