/*
 * Plays a written test clip through the lip-sync components and checks the mouth at chosen
 * moments. Clip writes the clip into the Resources folder and loads it back, so every test gets
 * the same timing. Until runs frames up to an absolute time, which ties each check to a burst in
 * the clip rather than to a count of frames. Broadcasts go to Listener objects, and the gizmo test
 * reads what the scripts drew.
 */
using System.IO;
using System.Linq;
using CrazyMinnow.SALSA;
using UnityEngine;
using Xunit;

public class LipSyncTests : Scene
{
	// Silence, then quiet, middling and loud bursts (0.3 s each), then silence: 1.3 s.
	AudioClip Clip(string name = "speech")
	{
		// The bursts run from 0.2 to 0.5 s at amplitude 0.05, 0.5 to 0.8 s at 0.4 and 0.8 to 1.1 s
		// at 1, and each check below falls near the end of one.
		Wav.Write(Path.Combine(Resources.folder, name + ".wav"), 0, 0.2f, 0.05f, 0.3f, 0.4f, 0.3f, 1, 0.3f, 0, 0.2f);
		return (AudioClip)Resources.Load(name, typeof(AudioClip));
	}

	static Sprite[] Sprites() { return new[] { "rest", "small", "medium", "large" }.Select(n => new Sprite { name = n }).ToArray(); }

	// Frames until that many seconds have passed since the reset.
	static void Until(float seconds) { Frames((int)System.Math.Round((seconds - Time.time) / Engine.frameSeconds)); }

	[Fact]
	public void Salsa3DBlendsTheShapeThatTheLoudnessPicks()
	{
		GameObject talker = Make("Talker", new Vector3(), typeof(SkinnedMeshRenderer), typeof(Salsa3D));
		Salsa3D salsa = talker.GetComponent<Salsa3D>();
		SkinnedMeshRenderer mesh = talker.GetComponent<SkinnedMeshRenderer>();
		salsa.debug = true;
		salsa.SetAudioClip(Clip());
		salsa.Play();
		System.Func<float[]> weights = () => new[] { mesh.GetBlendShapeWeight(0), mesh.GetBlendShapeWeight(1), mesh.GetBlendShapeWeight(2) };
		Until(0.48f);
		// Near the end of the quiet burst the first shape holds at 85, the default range of
		// motion.
		Assert.Equal(new[] { 85f, 0, 0 }, weights());
		Assert.Equal("Small", salsa.say);
		Assert.True(salsa.isTalking);
		Until(0.78f);
		// The middling burst moves the weight to shape 1, and the loud burst moves it to shape 2.
		Assert.Equal(new[] { 0, 85f, 0 }, weights());
		Until(1.08f);
		Assert.Equal(new[] { 0, 0, 85f }, weights());
		Assert.Equal("Large", salsa.say);
		Until(1.5f);
		// Four tenths of a second after the clip ends, every shape is back at 0 and talking has
		// stopped.
		Assert.Equal(new[] { 0f, 0, 0 }, weights());
		Assert.False(salsa.isTalking);
	}

	[Fact]
	public void Salsa2DSwapsTheMouthSprite()
	{
		Salsa2D salsa = Make("Talker", new Vector3(), typeof(Salsa2D)).GetComponent<Salsa2D>();
		Sprite[] s = Sprites();
		salsa.sayRestSprite = s[0]; salsa.saySmallSprite = s[1]; salsa.sayMediumSprite = s[2]; salsa.sayLargeSprite = s[3];
		salsa.SetAudioClip(Clip());
		salsa.Play();
		SpriteRenderer mouth = salsa.GetComponent<SpriteRenderer>();
		// At 0.1 s the clip is still silent, so the rest sprite shows.
		Until(0.1f);
		Assert.Equal("rest", mouth.sprite.name);
		Until(0.48f);
		Assert.Equal("small", mouth.sprite.name);
		Until(0.78f);
		Assert.Equal("medium", mouth.sprite.name);
		Until(1.08f);
		Assert.Equal("large", mouth.sprite.name);
		Until(1.5f);
		Assert.Equal("rest", mouth.sprite.name);
	}

	[Fact]
	public void TalkStatusReachesTheReceiversAndWithPropagationTheirChildren()
	{
		Listener receiver = Make("Receiver", new Vector3(), typeof(Listener)).GetComponent<Listener>();
		Listener child = Make("Child", new Vector3(), typeof(Listener)).GetComponent<Listener>();
		child.transform.parent = receiver.transform;
		Salsa3D salsa3D = Make("Three", new Vector3(), typeof(SkinnedMeshRenderer), typeof(Salsa3D)).GetComponent<Salsa3D>();
		Salsa2D salsa2D = Make("Two", new Vector3(), typeof(Salsa2D)).GetComponent<Salsa2D>();
		// Only the 2D talker forwards to the receiver's children, so the child hears only its
		// messages.
		salsa2D.propagateToChildren = true;
		// A talker with no clip and no broadcast must add nothing to either list.
		Make("Quiet", new Vector3(), typeof(SkinnedMeshRenderer), typeof(Salsa3D), typeof(Salsa2D));
		AudioClip clip = Clip();
		// dynamic lets one loop set the same members on both component types.
		foreach (dynamic salsa in new object[] { salsa3D, salsa2D })
		{
			salsa.broadcast = true;
			salsa.broadcastReceivers = new[] { receiver.gameObject };
			salsa.SetAudioClip(clip);
			salsa.Play();
		}
		Until(2);
		// Each talker sends a start and a stop, and both starts come first because the two clips
		// play together.
		Assert.Equal(new[] { "talk Three speech True", "talk Two speech True", "talk Three speech False", "talk Two speech False" }, receiver.received);
		Assert.Equal(new[] { "talk Two speech True", "talk Two speech False" }, child.received);
		// A time scale set to 0 must stay 0 after a frame runs.
		Time.timeScale = 0;
		Frames(1);
		Assert.Equal(0, Time.timeScale);
	}

	[Fact]
	public void TalkerControlsAndWarnings()
	{
		Salsa3D salsa = Make("Talker", new Vector3(), typeof(SkinnedMeshRenderer), typeof(Salsa3D)).GetComponent<Salsa3D>();
		AudioSource audio = salsa.GetComponent<AudioSource>();
		Until(1.1f);
		// With no clip attached, the error is logged twice within the first 1.1 s.
		Assert.Equal(2, Debug.logged.Count(l => l == "Error: Salsa3D - Please attach your audio file to the [Audio Clip] on this script"));
		AudioClip clip = Clip();
		salsa.SetAudioClip(clip);
		Assert.Same(clip, audio.clip);
		salsa.Play();
		Frames(10);
		salsa.Pause();
		Frames(10);
		Assert.False(audio.isPlaying);
		// The expected times show each frame moving the audio by 0.02 s: 10 frames reach 0.2,
		// Pause holds it there, and 5 more frames reach 0.3.
		Assert.Equal(0.2f, audio.time, 3);
		salsa.Play();
		Frames(5);
		Assert.Equal(0.3f, audio.time, 3);
		salsa.Stop();
		Assert.False(audio.isPlaying);
		// Stop rewinds the audio to 0, while Pause keeps the position.
		Assert.Equal(0, audio.time);
		salsa.SetRangeOfMotion(101);
		salsa.SetRangeOfMotion(-1);
		// Values above 100 or below 0 are ignored and the default of 85 stays, while 100 itself is
		// accepted.
		Assert.Equal(85, salsa.rangeOfMotion);
		salsa.SetRangeOfMotion(100);
		Assert.Equal(100, salsa.rangeOfMotion);

		Salsa2D two = Make("Two", new Vector3(), typeof(Salsa2D)).GetComponent<Salsa2D>();
		two.SetOrderInLayer(7);
		Assert.Equal(7, two.GetComponent<SpriteRenderer>().sortingOrder);
		Frames(1);
		Assert.Contains("Error: Salsa2D - Please attach your Speech Sprite 0 sprite to the [speechSprite0] pprite field on this script", Debug.logged);
	}

	[Fact]
	public void DebugBarAndEyeIconGizmos()
	{
		Salsa3D salsa = Make("Talker", new Vector3(1, 0, 0), typeof(SkinnedMeshRenderer), typeof(Salsa3D)).GetComponent<Salsa3D>();
		RandomEyes3DGizmo icon = Make("Eye", new Vector3(0, 2, 0), typeof(RandomEyes3DGizmo)).GetComponent<RandomEyes3DGizmo>();
		salsa.debug = true;
		salsa.SetAudioClip(Clip());
		salsa.Play();
		Until(0.1f);
		// Before any sound the debug bar is drawn red, and the eye icon is drawn at its object's
		// position.
		Assert.Equal(new[] { "Cube red at (0.75, 2.03, 0) size (-0.5, 0.1, 0)", "Icon RandomEyesGizmo at (0, 2, 0)" }, Gizmos.drawn);
		Until(0.48f);
		float quiet = salsa.average * 100;
		// The green bar starts at the talker's x of 1 and grows to the right: its width is average
		// times 100, and its centre sits half that width along.
		Assert.Equal("Cube green at " + new Vector3(1 + quiet / 2, 2.025f, 0) + " size " + new Vector3(quiet, 0.1f, 0.001f), Gizmos.drawn[0]);
		Until(1.08f);
		// The loud burst's average is more than ten times the quiet burst's.
		Assert.True(salsa.average * 100 > 10 * quiet);
		icon.showGizmo = false;
		Frames(1);
		// With showGizmo off, only the bar is drawn.
		Assert.Single(Gizmos.drawn);
	}

	[Fact]
	public void LoadDllResourceTakesResourcesElseABlankTexture()
	{
		Png("icons/eye", 32, 16);
		Texture2D found = SalsaUtility.LoadDllResource("icons/eye", 4, 4);
		// A resource that is found keeps its own 32 by 16 size; the requested size applies only to
		// the blank fallback.
		Assert.Equal(new object[] { "eye", 32, 16 }, new object[] { found.name, found.width, found.height });
		Texture2D blank = SalsaUtility.LoadDllResource("icons/none", 24, 12);
		Assert.Equal(new object[] { 24, 12 }, new object[] { blank.width, blank.height });
	}
}
