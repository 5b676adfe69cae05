/*
 * Serializable settings for one custom blend shape: its index, on and override flags, blend speed
 * and motion limit.
 */
using System;
using UnityEngine;
								
namespace CrazyMinnow.SALSA
{
	[Serializable]
	public class RandomEyesCustomShape {
		public int shapeIndex;
		public bool overrideOn;
		public bool isOn;
		public string shapeName = "";
		public float blendSpeed = 5f;
		[Range(0f, 100)]public float rangeOfMotion = 100f;
	}
}
