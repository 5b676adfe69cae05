/*
 * Adds a reference to the reporting object to the custom shape settings.
 */
using System;
using UnityEngine;

namespace CrazyMinnow.SALSA
{
	public class RandomEyesCustomShapeStatus : RandomEyesCustomShape {
		public UnityEngine.Object instance {get; set;}
	}
}
