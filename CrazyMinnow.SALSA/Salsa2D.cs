/*
 * Drives a 2D mouth by swapping among four sprites to match the loudness of the attached
 * AudioSource. Awake starts two endless coroutines. UpdateSample averages a 64-bin spectrum and
 * then picks a sprite by testing that average against three ascending triggers. ReportWarnings
 * logs missing assets once per second. Update keeps audio.clip in step with audioClip, derives
 * isTalking from playback, and, when broadcast is set, messages the receivers each time isTalking
 * changes. While debug is on, slowTime scales both game time and audio pitch.
 */
using System.Collections;
using UnityEngine;

namespace CrazyMinnow.SALSA 
{
    [AddComponentMenu("Crazy Minnow Studio/Salsa2D")]
    [RequireComponent(typeof(AudioSource))]
    [RequireComponent(typeof(SpriteRenderer))] 

	public class Salsa2D : MonoBehaviour 
    { 
		/// <summary>
		/// Set in Awake, so with several Salsa2D components it holds whichever awoke last.
		/// </summary>
		public static Salsa2D instance;
		public SpriteRenderer spriteRenderer;
		public AudioClip audioClip;
		public Sprite sayRestSprite;
		public Sprite saySmallSprite;
		public Sprite sayMediumSprite;
		public Sprite sayLargeSprite;
		public int mouthLayer = 3;
		/// <summary>
		/// Thresholds on the averaged spectrum magnitude. UpdateShape tests small, medium and large
		/// in that order, so each sprite can only be reached while the triggers increase.
		/// </summary>
		[Range(0.0001f, 0.012f)]public float saySmallTrigger = 0.0002f;
		[Range(0.0001f, 0.012f)]public float sayMediumTrigger = 0.003f;
		[Range(0.0001f, 0.012f)]public float sayLargeTrigger = 0.006f;
		/// <summary>
		/// Seconds between spectrum samples, so the sprite changes at most this often.
		/// </summary>
		[Range(0.1f, 1f)]public float audioUpdateDelay = 0.08f;
		public bool isTalking;
		public bool broadcast;
		public bool expandBroadcast;
		public GameObject[] broadcastReceivers;
		public int broadcastReceiversCount = 1;
		public bool propagateToChildren;
		public bool debug;
		/// <summary>
		/// Applied only while debug is true. Once debug is off, Update resets it to 1 and restores
		/// normal speed and pitch.
		/// </summary>
		[Range(0.3f, 1f)]public float slowTime = 1f;
		/// <summary>
		/// Mean of the latest 64 spectrum bins, written by UpdateSample and read by UpdateShape and
		/// OnDrawGizmos.
		/// </summary>
		public float average;
		/// <summary>
		/// Label of the current mouth size. It is filled only in debug mode and is otherwise left
		/// empty.
		/// </summary>
		public string say;
		/// <summary>
		/// Bin count passed to GetSpectrumData, which in Unity must be a power of two.
		/// </summary>
		private int sampleSize = 64;
        private float[] sample;
        private float currentRestValue;
        private float currentSmallValue;
        private float currentMediumValue;
        private float currentBigValue;
		private string scriptName = "Salsa2D";

		private AudioClip prevClip;
		/// <summary>
		/// Last isTalking value seen by Update; any difference from the current value triggers a
		/// broadcast.
		/// </summary>
		public bool prevIsTalking;

		/// <summary>
		/// The clip is assigned to the source before the coroutines start, so the first sample
		/// already reads it. Playback starts here only if the AudioSource has playOnAwake set.
		/// </summary>
		void Awake()
		{
			instance = this;
			prevClip = audioClip;
			prevIsTalking = isTalking;

			if(!spriteRenderer)
			{
				spriteRenderer = GetComponent<SpriteRenderer>();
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
			// Lets audioClip be swapped in the Inspector at runtime. The source picks up the new
			// clip but is not restarted.
			if(prevClip != audioClip)
			{
				audio.clip = audioClip;
				prevClip = audioClip;
			}
			// This comparison runs before isTalking is refreshed from audio.isPlaying below, so a
			// start or stop of playback is broadcast on the following frame.
			if(prevIsTalking != isTalking)
			{
				prevIsTalking = isTalking;
				if(broadcast) TalkStatusChanged();
			}
			if(audio.isPlaying) 
			{	
				isTalking = true;
			} 
			else
			{	
				isTalking = false;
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
		/// Packs the talker name, talking state and clip name into a SalsaStatus and sends it to
		/// each receiver as Salsa_OnTalkStatusChanged. With propagateToChildren the message also
		/// reaches every child. DontRequireReceiver stops objects without a handler from raising an
		/// error.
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
		/// Shows the sprite of the first trigger the average falls below. With the default triggers
		/// 0.0002, 0.003 and 0.006, an average of 0.004 passes the first two tests but is below
		/// 0.006, so the medium sprite is shown.
		/// </summary>
		void UpdateShape()
		{
			say = "";
			if(average < saySmallTrigger)
			{
				if(debug) say = "Rest";
				spriteRenderer.sprite = sayRestSprite;
			}
			else if(average < sayMediumTrigger)
			{
				if(debug) say = "Small";
				spriteRenderer.sprite = saySmallSprite;
			}
			else if(average < sayLargeTrigger)
			{
				if(debug) say = "Medium";											
				spriteRenderer.sprite = sayMediumSprite;
			}
			else
			{
				if(debug) say = "Large";											
				spriteRenderer.sprite = sayLargeSprite;
			}
		}
		
		/// <summary>
		/// Sums 64 bins of channel 0 and divides by 64, so bins summing to 0.256 give an average of
		/// 0.004. UpdateShape runs after the wait, so the sprite lags its sample by
		/// audioUpdateDelay.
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
				UpdateShape();
			}		
		}

		/// <summary>
		/// Runs for the component's lifetime and logs one error per missing clip or sprite every
		/// second until it is assigned.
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
				if(!sayRestSprite)
				{
					Debug.LogError (scriptName + " - Please attach your Speech Sprite 0 sprite to the [speechSprite0] pprite field on this script");
				}		
				if(!saySmallSprite)
				{
					Debug.LogError (scriptName + " - Please attach your Speech Sprite 1 sprite to the [speechSprite1] pprite field on this script");
				}
				if(!sayMediumSprite)
				{
					Debug.LogError (scriptName + " - Please attach your Speech Sprite 2 sprite to the [speechSprite2] pprite field on this script");
				}
				if(!sayLargeSprite)
				{
					Debug.LogError (scriptName + " - Please attach your Speech Sprite 3 sprite to the [speechSprite3] pprite field on this script");
				}

				yield return new WaitForSeconds(1f);
			}
		}
		
		void ClampValues()
		{
			currentRestValue = Mathf.Clamp(currentRestValue, 0, 100);
			currentSmallValue = Mathf.Clamp(currentSmallValue, 0, 100);
			currentMediumValue = Mathf.Clamp(currentMediumValue, 0, 100);
			currentBigValue = Mathf.Clamp(currentBigValue, 0, 100);
		}
		
		/// <summary>
		/// In debug mode, draws a level bar above the object. Below the small trigger it is a fixed
		/// half-unit red bar left of the object. Otherwise it is a green bar average*100 wide,
		/// centered at half that width so it grows rightward from the object's x.
		/// </summary>
		void OnDrawGizmos()
		{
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
		
		/// <summary>
		/// Thin wrapper over the attached AudioSource; isTalking follows on the next Update.
		/// </summary>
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
		
		/// <summary>
		/// Updates both the field and the source. prevClip is left unchanged, so the next Update
		/// reassigns the same clip once and syncs prevClip.
		/// </summary>
		public void SetAudioClip(AudioClip audioClip)
		{
			this.audioClip = audioClip;
			audio.clip = audioClip;
		}

		/// <summary>
		/// Sets the order on the SpriteRenderer fetched from this object, not on the spriteRenderer
		/// field, and records it in mouthLayer.
		/// </summary>
		public void SetOrderInLayer(int order)
		{
			mouthLayer = order;
			SpriteRenderer thisSprite = GetComponent<SpriteRenderer>();
			thisSprite.sortingOrder = order;
		}
	} 
}
