/*
 * Holds one eye look direction: nine gaze positions, plus blink.
 */
using UnityEngine;
								
namespace CrazyMinnow.SALSA
{
	public class RandomEyesLook {
		public Position position;

        public enum Position{UpRight=0, Up, UpLeft, Right, Forward, Left, DownRight, Down, DownLeft, Blink};
	}
}
