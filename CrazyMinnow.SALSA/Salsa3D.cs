/*
 * Animates three mouth blend shapes on a SkinnedMeshRenderer from the loudness of the attached
 * AudioSource. The UpdateSample coroutine refreshes a 64-bin spectrum average every
 * audioUpdateDelay seconds. Every frame, Update reads that average, picks a band by three
 * ascending triggers, and steps that band's weight up while the other two step down. The steps go
 * through SalsaUtility.LerpRangeOfMotion, which caps weights at rangeOfMotion, so shapes
 * cross-fade instead of switching. Clip syncing, isTalking tracking, status broadcasts and debug
 * slow motion work as in the 2D component.
 */
using System.Collections;
using UnityEngine;
									
namespace CrazyMinnow.SALSA 
{
	[AddComponentMenu("Crazy Minnow Studio/Salsa3D")]
	[RequireComponent(typeof(AudioSource))]

	public class Salsa3D : MonoBehaviour {
		/// <summary>
		/// Set in Awake, so with several Salsa3D components it holds whichever awoke last.
		/// </summary>
		public static Salsa3D instance;
		public SkinnedMeshRenderer skinnedMeshRenderer;
		public AudioClip audioClip;
		/// <summary>
		/// Blend shape indices on skinnedMeshRenderer that receive the small, medium and large
		/// weights every frame.
		/// </summary>
		public int saySmallIndex = 0;
		public int sayMediumIndex = 1;
		public int sayLargeIndex = 2;
		/// <summary>
		/// Compared in ascending order, so each band can only be reached while the triggers
		/// increase.
		/// </summary>
		[Range(0.0001f, 0.012f)]public float saySmallTrigger = 0.0002f;
		[Range(0.0001f, 0.012f)]public float sayMediumTrigger = 0.003f;
		[Range(0.0001f, 0.012f)]public float sayLargeTrigger = 0.006f;
		/// <summary>
		/// Seconds between spectrum samples; Update keeps blending toward the latest band on every
		/// frame in between.
		/// </summary>
		[Range(0.01f, 1f)]public float audioUpdateDelay = 0.08f;
		/// <summary>
		/// Weight change per frame, not per second, so blending speed depends on frame rate. At 10
		/// with range 85, a shape rises 10, 20 … 80, then clamps to 85 on the ninth frame.
		/// </summary>
		[Range(0, 100)]public float blendSpeed = 10f;
		/// <summary>
		/// Upper limit for each mouth weight, on Unity's 0 to 100 blend shape scale.
		/// </summary>
		[Range(0, 100)]public float rangeOfMotion = 85f;
		public bool isTalking;
		/// <summary>
		/// Last isTalking value seen by Update; any difference triggers a broadcast.
		/// </summary>
		public bool prevIsTalking;
		public bool broadcast;
		public bool expandBroadcast;
		public GameObject[] broadcastReceivers;
		public int broadcastReceiversCount = 1;
		public bool propagateToChildren;
		public bool debug;
		/// <summary>
		/// Applied only while debug is true. Once debug is off, Update resets it to 1.
		/// </summary>
		[Range(0.3f, 1f)]public float slowTime = 1f;
		public float average;
		public string say;
		private int sampleSize = 64;
		private float[] sample;
		/// <summary>
		/// Current weights of the three shapes, carried between frames so each Update moves them
		/// one step.
		/// </summary>
		private float saySmallValue;
		private float sayMediumValue;
		private float sayLargeValue;
		private string scriptName = "Salsa3D";

		private AudioClip prevClip;

		/// <summary>
		/// The clip is assigned before sampling starts. Playback begins here only if the
		/// AudioSource has playOnAwake set.
		/// </summary>
		void Awake()
		{
			instance = this;
			prevClip = audioClip;
			prevIsTalking = isTalking;
			
			if(!skinnedMeshRenderer)
			{
				skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
			}
			if(audioClip)
			{
				audio.clip = audioClip;
				if(audio.playOnAwake)
				{
					audio.Play();
				}
			}
			StartCoroutine(ReportWarnings());
			StartCoroutine(UpdateSample());
		}

		void Update()
		{
			if(prevClip != audioClip)
			{
				audio.clip = audioClip;
				prevClip = audioClip;
			}
			// Runs before isTalking is refreshed below, so a playback change is broadcast one
			// frame later.
			if(prevIsTalking != isTalking)
			{
				prevIsTalking = isTalking;
				if(broadcast) TalkStatusChanged();
			}
			// Blending and the isTalking refresh both sit inside this check. Without a renderer,
			// isTalking never changes and no status is broadcast.
			if(skinnedMeshRenderer)
			{
				// Below the small trigger, all three weights decay toward rest. In each other
				// band, only that band's weight grows.
				if(average < saySmallTrigger)
				{
					if(debug) say = "Basis";
					saySmallValue = SalsaUtility.LerpRangeOfMotion(saySmallValue, blendSpeed, 
					                                               rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
					sayMediumValue = SalsaUtility.LerpRangeOfMotion(sayMediumValue, blendSpeed, 
					                                                rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
					sayLargeValue = SalsaUtility.LerpRangeOfMotion(sayLargeValue, blendSpeed, 
					                                               rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
				}
				else if(average < sayMediumTrigger)
				{
					if(debug) say = "Small";
					saySmallValue = SalsaUtility.LerpRangeOfMotion(saySmallValue, blendSpeed, 
					                                               rangeOfMotion, SalsaUtility.BlendDirection.Increment);
					sayMediumValue = SalsaUtility.LerpRangeOfMotion(sayMediumValue, blendSpeed, 
					                                                rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
					sayLargeValue = SalsaUtility.LerpRangeOfMotion(sayLargeValue, blendSpeed, 
					                                               rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
				}
				else if(average < sayLargeTrigger)
				{
					if(debug) say = "Medium";
					saySmallValue = SalsaUtility.LerpRangeOfMotion(saySmallValue, blendSpeed, 
					                                               rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
					sayMediumValue = SalsaUtility.LerpRangeOfMotion(sayMediumValue, blendSpeed, 
					                                                rangeOfMotion, SalsaUtility.BlendDirection.Increment);
					sayLargeValue = SalsaUtility.LerpRangeOfMotion(sayLargeValue, blendSpeed, 
					                                               rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
				}
				else
				{
					if(debug) say = "Large";
					saySmallValue = SalsaUtility.LerpRangeOfMotion(saySmallValue, blendSpeed, 
					                                               rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
					sayMediumValue = SalsaUtility.LerpRangeOfMotion(sayMediumValue, blendSpeed, 
					                                                rangeOfMotion, SalsaUtility.BlendDirection.Decrement);
					sayLargeValue = SalsaUtility.LerpRangeOfMotion(sayLargeValue, blendSpeed, 
					                                               rangeOfMotion, SalsaUtility.BlendDirection.Increment);
				}
				// Weights are written every frame, even when unchanged, so other writers to these
				// indices are overridden.
				skinnedMeshRenderer.SetBlendShapeWeight(saySmallIndex, saySmallValue);
				skinnedMeshRenderer.SetBlendShapeWeight(sayMediumIndex, sayMediumValue);
				skinnedMeshRenderer.SetBlendShapeWeight(sayLargeIndex, sayLargeValue);
				if(audio.isPlaying) 
				{	
					isTalking = true;
				} 
				else
				{	
					isTalking = false;
				}
			}
			if(debug){
				Time.timeScale = slowTime;
				audio.pitch = slowTime;
			}else if(slowTime != 1f){
				slowTime = 1f;
				Time.timeScale = slowTime;
				audio.pitch = slowTime;
			}
		}

		/// <summary>
		/// Sends the same SalsaStatus message as the 2D component, to the listed receivers and,
		/// with propagateToChildren, to their children.
		/// </summary>
		void TalkStatusChanged()
		{
			var salsaStatus = new SalsaStatus();
			salsaStatus.instance = this;
			salsaStatus.talkerName = gameObject.name;
			salsaStatus.isTalking = isTalking;
			salsaStatus.clipName = audio.clip.name;
			if(broadcastReceivers.Length > 0)
			{
				if(propagateToChildren)
				{
					for(var i=0; i<broadcastReceivers.Length; i++)
					{
						broadcastReceivers[i].BroadcastMessage("Salsa_OnTalkStatusChanged", salsaStatus, SendMessageOptions.DontRequireReceiver);
					}
				}
				else
				{
					for(var i=0; i<broadcastReceivers.Length; i++)
					{
						broadcastReceivers[i].SendMessage("Salsa_OnTalkStatusChanged", salsaStatus, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}

		/// <summary>
		/// Only refreshes average, here the mean of 64 bins. Update reads it every frame.
		/// </summary>
		private IEnumerator UpdateSample()
		{
			while (true)
			{
				average = 0f; // reset & reinitialize each loop
				sample = new float[sampleSize];
				
				// get sample data and average it
				audio.GetSpectrumData(sample, 0, FFTWindow.BlackmanHarris);
				float currentValue = 0;
				for (var i=0; i<sample.Length; i++)
				{
					currentValue += sample[i];
				}
				average = currentValue / sampleSize;
				
				yield return new WaitForSeconds(audioUpdateDelay);
			}		
		}

		/// <summary>
		/// Logs one error per missing clip or renderer every second until they are assigned.
		/// </summary>
		private IEnumerator ReportWarnings()
		{
			while (true)
			{
				// check for errors and report to console if there are any
				if(!audioClip)
				{
					Debug.LogError (scriptName + " - Please attach your audio file to the [Audio Clip] on this script");
				}	
				if(!skinnedMeshRenderer)
				{
					Debug.LogError (scriptName + " - Please attach your Skinned Mesh Renderer to the [Skinned Mesh Renderer] on this script");
				}

				yield return new WaitForSeconds(1f);
			}
		}	

		/// <summary>
		/// Draws a fixed red bar below the small trigger. Otherwise it draws a green bar
		/// average*100 wide that grows rightward from the object's x.
		/// </summary>
		void OnDrawGizmos()
		{
			// sound driven blendshape test controls
			if(debug)
			{
				if(average < saySmallTrigger)
				{
					Gizmos.color = Color.red;
					Gizmos.DrawCube(transform.position + new Vector3(-0.25f, 2.025f, 0), 
						new Vector3(-1 * (0.5f), 0.1f, 0.001f));					
				}
				else
				{
					Gizmos.color = Color.green;
					Gizmos.DrawCube(transform.position + new Vector3((average * 100) / 2, 2.025f, 0), 
						new Vector3((average * 100) * 1, 0.1f, 0.001f));
				}
			}
		}

		public void Play()
		{
			audio.Play();
		}
		
		public void Pause()
		{
			audio.Pause();
		}
		
		public void Stop()
		{
			audio.Stop();
		}

		public void SetAudioClip(AudioClip audioClip)
		{
			this.audioClip = audioClip;
			audio.clip = audioClip;
		}
		
		/// <summary>
		/// Values outside 0 to 100 are ignored and the current range is kept, so 120 changes
		/// nothing.
		/// </summary>
		public void SetRangeOfMotion(int amount)
		{
			if(amount >= 0 && amount <= 100)
			{
				rangeOfMotion = amount;
			}
		}
	} 
}
