/*
 * Checks the eye-movement components through blend-shape weights on the 3D face and sprite
 * positions on the 2D one. Face3D builds a face with every automatic behaviour off and every look
 * and shape change broadcast to one Listener, so each test turns on only what it checks and reads
 * the messages back in order. Look reads shapes 3 to 6, which the expected weights show are up,
 * down, left and right; blinks use shape 7 and custom shapes start at 8. Moves blend over several
 * frames, so the tests run frames before each check.
 */
using System.Linq;
using CrazyMinnow.SALSA;
using UnityEngine;
using Xunit;

public class EyesTests : Scene
{
	GameObject face;
	RandomEyes3D eyes;
	SkinnedMeshRenderer mesh;
	Listener receiver;

	// A face whose eyes only move when told: no random looks, blinks or custom shapes.
	void Face3D(params string[] customShapes)
	{
		receiver = Make("Receiver", new Vector3(), typeof(Listener)).GetComponent<Listener>();
		face = new GameObject("Face");
		// The face stays inactive during setup so no component wakes while random looks or blinks
		// are still on.
		face.SetActive(false);
		mesh = face.AddComponent<SkinnedMeshRenderer>();
		eyes = face.AddComponent<RandomEyes3D>();
		eyes.randomEyes = eyes.blink = eyes.randomCustomShapes = false;
		eyes.broadcast = eyes.broadcastCS = true;
		eyes.broadcastReceivers = eyes.broadcastCSReceivers = new[] { receiver.gameObject };
		// Custom shapes take mesh indices from 8 upward in the given order, for example smile 8
		// and frown 9.
		eyes.customShapes = customShapes.Select((n, i) => new RandomEyesCustomShape { shapeName = n, shapeIndex = 8 + i }).ToArray();
		eyes.customShapeCount = customShapes.Length;
		// Appending and selecting "None" means no custom shape is chosen at start.
		eyes.dynamicCustomShapes = customShapes.Concat(new[] { "None" }).ToArray();
		eyes.selectedCustomShape = customShapes.Length;
		face.SetActive(true);
		Frames(1);
	}

	float[] Look() { return new[] { 3, 4, 5, 6 }.Select(i => mesh.GetBlendShapeWeight(i)).ToArray(); }

	[Fact]
	public void LookAndBlinkBlendTheEyeShapesAndBroadcast()
	{
		Face3D();
		eyes.Look(RandomEyesLook.Position.Up);
		Frames(6);
		// After six frames Up holds shape 3 at 50, the full weight of a plain look.
		Assert.Equal(new[] { 50f, 0, 0, 0 }, Look());
		eyes.Look(RandomEyesLook.Position.DownLeft);
		Frames(6);
		Assert.Equal(new[] { 0, 50f, 50f, 0 }, Look());
		eyes.Blink(0.1f);
		// A 0.1 s blink closes the lid shape at once and the test expects it open again within six
		// frames.
		Assert.Equal(100, mesh.GetBlendShapeWeight(7));
		Frames(6);
		Assert.Equal(0, mesh.GetBlendShapeWeight(7));
		Assert.Equal(new[] { "look Up", "look DownLeft", "look Blink" }, receiver.received);
		eyes.SetRandomEyes(true);
		eyes.SetBlink(true);
		Frames(100);
		Assert.Contains(Look(), w => w > 0);
		Assert.True(receiver.received.Count > 4);
	}

	[Fact]
	public void ALookTargetDrivesTheShapesFromTheEyePosition()
	{
		Face3D();
		eyes.eyePosition = Make("Eyes", new Vector3(0, 1, 0));
		GameObject target = Make("Target", new Vector3(1, 2, 5));
		eyes.SetLookTarget(target);
		Frames(1);
		// From the eye at (0,1,0), the target at (1,2,5) is 1 up and 1 right, which gives the up
		// and right shapes 20 each.
		Assert.Equal(new[] { 20f, 0, 0, 20f }, Look());
		eyes.invertTracking = true;
		target.transform.position = new Vector3(1, 9, 5);
		Frames(1);
		// With inverted tracking, 8 up and 1 right gives up 50 and left 20: the horizontal shape
		// switches side while the vertical one does not.
		Assert.Equal(new[] { 50f, 0, 20f, 0 }, Look());
		// A component of 0 sets its shapes to 0 in either mode, not the last target's.
		target.transform.position = new Vector3(-1, 0, 5);
		Frames(1);
		target.transform.position = new Vector3(3, 1, 5);
		Frames(1);
		// The target at (3,1,5) is level with the eye, so up and down drop to 0 rather than
		// keeping the earlier 50.
		Assert.Equal(new[] { 0, 0, 50f, 0 }, Look());
		eyes.invertTracking = false;
		target.transform.position = new Vector3(0, 1, 5);
		Frames(1);
		// A target straight ahead of the eye sets all four shapes to zero.
		Assert.Equal(new[] { 0, 0, 0, 0f }, Look());
	}

	[Fact]
	public void BlinksAndRandomLooksComingBackOnKeepTheirInterval()
	{
		Face3D();
		eyes.eyePosition = Make("Eyes", new Vector3(0, 1, 0));
		// Blinking stays off for 500 frames; the time spent off must not build up into a burst of
		// blinks once blinking is back on.
		Frames(500);
		eyes.SetBlink(true);
		Frames(15);
		eyes.SetBlink(false);
		Frames(10);
		// Fifteen frames on and ten frames off are expected to give one or two blinks.
		Assert.InRange(receiver.received.Count(m => m == "look Blink"), 1, 2);
		eyes.SetRandomEyes(true);
		eyes.SetLookTarget(Make("Target", new Vector3(1, 2, 5)));
		Frames(500);
		// Dropping the target hands the eyes back to random looks, and over the next 12 frames the
		// position should change only once or twice.
		eyes.SetLookTarget(null);
		int changes = 0;
		for (int frame = 0; frame < 12; frame++)
		{
			RandomEyesLook.Position last = eyes.lookPosition;
			Frames(1);
			if (eyes.lookPosition != last) changes++;
		}
		Assert.InRange(changes, 1, 2);
	}

	[Fact]
	public void CustomShapesBlendInAndOutAndBroadcastWhenTheyTurn()
	{
		Face3D("smile", "frown");
		eyes.SetCustomShape("smile");
		Frames(25);
		// Twenty-five frames blend smile fully in to 100 while frown stays at 0.
		Assert.Equal(new[] { 100f, 0 }, new[] { mesh.GetBlendShapeWeight(8), mesh.GetBlendShapeWeight(9) });
		// The override keeps frown on after SetCustomShape(null) clears the chosen shape, and the
		// range of motion of 60 caps its weight.
		eyes.SetCustomShapeOverride("frown", true);
		eyes.SetCustomShapeBlendSpeed("frown", 20);
		eyes.SetCustomShapeRangeOfMotion("frown", 60);
		eyes.SetCustomShape(null);
		Frames(25);
		Assert.Equal(new[] { 0, 60f }, new[] { mesh.GetBlendShapeWeight(8), mesh.GetBlendShapeWeight(9) });
		eyes.SetCustomShapeOverride("frown", false);
		// Smile runs for 0.2 s, so within 25 frames it turns on and off again, and frown, no
		// longer overridden, blends out.
		eyes.SetCustomShape("smile", 0.2f);
		Frames(25);
		Assert.Equal(new[] { 0, 0f }, new[] { mesh.GetBlendShapeWeight(8), mesh.GetBlendShapeWeight(9) });
		// Each shape sends one message when it turns on and one when it turns off, in the order
		// the changes happened.
		Assert.Equal(new[] { "shape smile True", "shape frown True", "shape smile False", "shape frown False" }, receiver.received);
		eyes.SetCustomShapeRandom(true);
		Frames(200);
		Assert.Contains(new[] { 8, 9 }, i => mesh.GetBlendShapeWeight(i) > 0);
	}

	[Fact]
	public void Eyes2DMoveBlinkFollowAndLayer()
	{
		GameObject face = new GameObject("Face2D");
		face.SetActive(false);
		// The face sits at x 10, which puts the eyes at world x 9 and 11.
		face.transform.position = new Vector3(10, 0, 0);
		RandomEyes2D eyes = face.AddComponent<RandomEyes2D>();
		SpriteRenderer[] parts = new[] { new Vector3(-1, 0, 0), new Vector3(1, 0, 0), new Vector3(), new Vector3() }.Select((p, i) =>
		{
			GameObject part = Make("Part" + i, new Vector3(), typeof(SpriteRenderer));
			part.transform.parent = face.transform;
			part.transform.localPosition = p;
			return part.GetComponent<SpriteRenderer>();
		}).ToArray();
		// Half scale on the second eye halves its travel in the checks below.
		parts[1].transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		eyes.eyes = parts.Take(2).ToArray();
		eyes.eyeLids = parts.Skip(2).ToArray();
		eyes.randomEyes = eyes.blink = false;
		eyes.broadcast = true;
		Listener receiver = Make("Receiver", new Vector3(), typeof(Listener)).GetComponent<Listener>();
		eyes.broadcastReceivers = new[] { receiver.gameObject };
		face.SetActive(true);
		Frames(1);
		// Waking adds a gizmo child for each eye, named with that eye's index.
		Assert.NotNull(GameObject.Find("Face2D/RandomEyes2D_Eye_Position_1").GetComponent<RandomEyes2DGizmo>());
		eyes.Look(RandomEyesLook.Position.Up);
		Frames(1);
		// Up moves the first eye 0.2 after one frame and settles it at 0.25 after five; the
		// half-scale eye settles at 0.125.
		Assert.Equal(new Vector3(-1, 0.2f, 0), parts[0].transform.localPosition);
		Frames(4);
		Assert.Equal(new Vector3(-1, 0.25f, 0), parts[0].transform.localPosition);
		Assert.Equal(new Vector3(1, 0.125f, 0), parts[1].transform.localPosition);
		eyes.Look(RandomEyesLook.Position.Forward);
		Frames(5);
		Assert.Equal(new Vector3(1, 0, 0), parts[1].transform.localPosition);
		Assert.Equal(new[] { "look Up", "look Forward" }, receiver.received);
		eyes.Blink(0.1f);
		// A blink turns the lid sprites on, and the test expects them off again within six frames.
		Assert.True(parts[2].enabled && parts[3].enabled);
		Frames(6);
		Assert.False(parts[2].enabled || parts[3].enabled);
		eyes.SetLookTarget(Make("Target", new Vector3(9, 5, 0)));
		Frames(1);
		// The target is straight above the eye at (9,0,0), so the eye moves the full 0.25 up.
		Assert.Equal(new Vector3(9, 0.25f, 0), parts[0].transform.position);
		// From (11,0,0) the target lies along (-2,5), whose length is √29, and 0.125 times that
		// unit vector is (-0.0464, 0.1161).
		Assert.Equal(new Vector3(11 - 0.0464238f, 0.1160595f, 0), parts[1].transform.position);
		eyes.SetLookTarget(Make("Second", new Vector3(9, -5, 0)));
		Frames(1);
		Assert.Equal(new Vector3(9, -0.25f, 0), parts[0].transform.position);
		// Eyes and lids take separate sorting orders: 4 for the two eyes and 5 for the two lids.
		eyes.SetOrderInLayer(RandomEyes2D.SpriteRend.Eyes, 4);
		eyes.SetOrderInLayer(RandomEyes2D.SpriteRend.EyeLids, 5);
		Assert.Equal(new[] { 4, 4, 5, 5 }, parts.Select(p => p.sortingOrder));
	}
}
