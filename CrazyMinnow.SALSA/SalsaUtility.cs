/*
 * Shared helpers for loading a texture and for stepping blend shape weights within limits.
 * LoadDllResource tries Resources first, then a manifest resource named SALSAResources.<name>.png,
 * which ReadToEnd reads fully. LerpRangeOfMotion moves a weight one step and keeps it between 0
 * and rangeOfMotion.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace CrazyMinnow.SALSA
{
	public class SalsaUtility {
		public BlendDirection blendType;
		public enum BlendDirection{Increment, Decrement};
		
		/// <summary>
		/// Returns a blank texture of the given size when neither source has the image. Otherwise
		/// LoadImage fills it from the PNG bytes.
		/// </summary>
		public static Texture2D LoadDllResource( string resourceName , int width, int height)
		{
			// Test if the texture is available at the Resources folder
			Texture2D texture = (Texture2D)Resources.Load(resourceName);
			if (texture != null)
				return texture;
			
			// Load a texture from the embedded DLL resources
			Assembly assembly = Assembly.GetExecutingAssembly();
			Stream stream = assembly.GetManifestResourceStream("SALSAResources." + resourceName + ".png");
			
			texture = new Texture2D( width , height , TextureFormat.ARGB32 , false );
			
			// Check if the resources file was found on the DLL
			if (stream != null)
			    using (stream) texture.LoadImage( ReadToEnd( stream ) );
			return texture;
		}
		
		/// <summary>
		/// Reads from the start into a buffer that doubles whenever it fills, probing one extra
		/// byte to tell a full buffer from end of stream. It then trims the buffer to the bytes
		/// read. The stream position is restored afterward, even on error.
		/// </summary>
		private static byte[] ReadToEnd( Stream stream )
		{
			long originalPosition = stream.Position;
			stream.Position = 0;
			
			try 
			{
				byte[] readBuffer = new byte[4096];
				
				int totalBytesRead = 0;
				int bytesRead;
				
				while ((bytesRead = stream.Read(readBuffer, totalBytesRead, readBuffer.Length - totalBytesRead)) > 0)
				{
					totalBytesRead += bytesRead;
					
					if (totalBytesRead == readBuffer.Length)
					{
						int nextByte = stream.ReadByte();
						if (nextByte != -1)
						{
							byte[] temp = new byte[readBuffer.Length * 2];
							Buffer.BlockCopy(readBuffer, 0, temp, 0, readBuffer.Length);
							Buffer.SetByte(temp, totalBytesRead, (byte)nextByte);
							readBuffer = temp;
							totalBytesRead++;
						}
					}
				}
				
				byte[] buffer = readBuffer;
				if (readBuffer.Length != totalBytesRead)
				{
					buffer = new byte[totalBytesRead];
					Buffer.BlockCopy(readBuffer, 0, buffer, 0, totalBytesRead);
				}
				return buffer;
			}
			finally 
			{
				stream.Position = originalPosition;
			}
		}
		
		/// <summary>
		/// A value above rangeOfMotion, such as after the range was lowered, steps down without
		/// clamping to the range that frame: 90 with range 50 and speed 10 becomes 80. Otherwise it
		/// moves one step in the given direction and is clamped to 0..rangeOfMotion.
		/// </summary>
		public static float LerpRangeOfMotion(float currentVal, float blendSpeed, float rangeOfMotion, 
		                                      BlendDirection blendDirection)
		{
			// hard clamp value check
			currentVal = ClampValue(currentVal, 100);
			if(currentVal > rangeOfMotion)
			{
				currentVal -= blendSpeed;
			}
			else 
			{
				if(blendDirection == BlendDirection.Increment)
				{
					currentVal += blendSpeed;
				}
				else 
				{
					currentVal -= blendSpeed;
				}
				currentVal = ClampValue(currentVal, rangeOfMotion);
			}
			return currentVal;
		}
		
		/// <summary>
		/// A negative rangeOfMotion gives a range Mathf.Clamp cannot honor, so callers keep it at
		/// zero or above.
		/// </summary>
		public static float ClampValue(float currentVal, float rangeOfMotion)
		{
			// hard clamp value check
			return Mathf.Clamp(currentVal, 0, rangeOfMotion);
		}
	}
}
