/*
 * Checks single game components in isolation. Each test builds its objects with Make and a setup
 * lambda, advances simulated time with Host.Run or Host.Frame, and reads back transforms, camera
 * values, labels or output. Objects are reused across phases, so the order of the steps is part of
 * what a test checks.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EngineComponentTests : World
{
	/// <summary>
	/// Maps eulerAngles.z from 0..360 onto -180..180 so that clockwise turns read as negative; for
	/// example, 315 becomes -45.
	/// </summary>
	private static float Angle(Transform t)
	{
		float z = t.eulerAngles.z;
		return z > 180f ? z - 360f : z;
	}

	[Fact]
	public void DestroyOverTimeRemovesItsObjectAfterTime()
	{
		DestroyOverTime d = Make<DestroyOverTime>(x => x.time = 0.5f);
		GameObject go = d.gameObject;

		Host.Run(0.4f);
		Assert.True(go != null);
		Host.Run(0.2f);
		Assert.True(go == null);
	}

	[Fact]
	public void RotateInfinitTurnsConstantlyBackAndForthOrBySinus()
	{
		// At 90 degrees a second, the plain rotators turn 45 degrees in half a second and 90 in
		// one. The swing with period 0.5 peaks near 45 and returns near 0, so its checks allow a
		// few degrees.
		RotateInfinit cw = Make<RotateInfinit>(r => { r.degreesSecond = 90f; r.changeDirectionOverTime = false; });
		RotateInfinit ccw = Make<RotateInfinit>(r => { r.degreesSecond = 90f; r.changeDirectionOverTime = false; r.rotateConterClockwize = true; });
		RotateInfinit swing = Make<RotateInfinit>(r => { r.degreesSecond = 90f; r.changeDirectionOverTime = true; r.useSinus = false; r.period = 0.5f; });
		RotateInfinit sinus = Make<RotateInfinit>(r => { r.degreesSecond = 90f; r.changeDirectionOverTime = true; });

		Host.Run(0.5f);
		Assert.Equal(-45f, Angle(cw.transform), 0);
		Assert.Equal(45f, Angle(ccw.transform), 0);
		Assert.InRange(Angle(swing.transform), 43f, 47f);

		Host.Run(0.5f);
		Assert.InRange(Angle(swing.transform), -4f, 4f);
		Assert.Equal(-90f, Angle(cw.transform), 0);
		// The sine speed over one second turns 90 * (1 - cos 1) degrees, at any frame rate.
		Assert.InRange(Angle(sinus.transform), 41f, 43f);
	}

	[Fact]
	public void CameraFollowWaitsForTheThresholdThenEases()
	{
		Transform target = new GameObject("Target").transform;
		target.position = new Vector3(0f, 2f, 0f);
		// The target is 2 above the camera, under the threshold of 3, so a full second must leave
		// the camera where it is.
		CameraFollow follow = Make<CameraFollow>(f => { f.whoToFollow = target; f.slowMovementThreshhold = 3f; f.slowSpeed = 3f; });
		follow.transform.position = new Vector3(0f, 0f, -10f);

		Host.Run(1f);
		Assert.Equal(new Vector3(0f, 0f, -10f), follow.transform.position);

		target.position = new Vector3(0f, 5f, 0f);
		// Past the threshold, one 1/60 s frame moves the camera by slowSpeed times the frame time
		// times the gap: 5 * 3 / 60 = 0.25 in y, with z kept.
		Host.Frame();
		Assert.Equal(new Vector3(0f, 5f * 3f / 60f, -10f), follow.transform.position);
	}

	[Fact]
	public void CameraResizerFitsWidthCappedByHeightAndResizerForCameraScalesFourWays()
	{
		// Aspect is 0.5, so fitting a width of 10 needs a half-height of 10 / 0.5 / 2 = 10. The
		// tall sprite's half-height of 20 allows that, while the wide sprite's half-height of 8
		// caps it.
		Host.SetScreen(500, 1000);
		SpriteRenderer tall = Make<SpriteRenderer>(s => s.sprite = new Sprite("tall", 10f, 40f));
		SpriteRenderer wide = Make<SpriteRenderer>(s => s.sprite = new Sprite("wide", 10f, 16f));
		CameraResizer byWidth = Make<CameraResizer>(c => c.refSizeSprite = tall);
		CameraResizer byHeight = Make<CameraResizer>(c => c.refSizeSprite = wide);
		Host.Frame();
		Assert.Equal(10f, byWidth.GetComponent<Camera>().orthographicSize, 4);
		Assert.Equal(8f, byHeight.GetComponent<Camera>().orthographicSize, 4);

		Host.Reset();
		Host.SetScreen(1000, 500);
		MainCamera();
		// These numbers fit a view 20 by 10. The 4 by 5 sprite needs 5 in x and 2 in y, and
		// SaveAspect uses the larger 5 on both axes. Scale is reset to one before each single-axis
		// mode so that the untouched axis does not keep the earlier result.
		ResizerForCamera r = Make<ResizerForCamera>(x => { x.GetComponent<SpriteRenderer>().sprite = new Sprite("bg", 4f, 5f); x.resizeFactor = 1f; x.resizeType = ResizerForCamera.ResizeType.SaveAspect; });
		Host.Frame();
		Assert.Equal(new Vector3(5f, 5f, 1f), r.transform.localScale);
		r.resizeType = ResizerForCamera.ResizeType.BothXY;
		r.Resize();
		Assert.Equal(new Vector3(5f, 2f, 1f), r.transform.localScale);
		r.transform.localScale = Vector3.one;
		r.resizeType = ResizerForCamera.ResizeType.OnlyX;
		r.Resize();
		Assert.Equal(new Vector3(5f, 1f, 1f), r.transform.localScale);
		r.transform.localScale = Vector3.one;
		r.resizeType = ResizerForCamera.ResizeType.OnlyY;
		r.Resize();
		Assert.Equal(new Vector3(1f, 2f, 1f), r.transform.localScale);
	}

	[Fact]
	public void CameraColorToFadesOverDurationOrSetsAtOnce()
	{
		CameraColorTo fader = Make<CameraColorTo>(c => c.gameObject.AddComponent<Camera>().backgroundColor = Color.black);
		Camera cam = fader.GetComponent<Camera>();
		Host.Frame();

		fader.ChangeCameraColorTo(Color.white, 1f);
		Host.Run(0.5f);
		Assert.Equal(0.5f, cam.backgroundColor.r, 2);
		Host.Run(0.6f);

		fader.ChangeCameraColorTo(Color.black, 1f);
		Host.Run(0.5f);
		// A zero duration sets the colour at once, and the fade still running from the previous
		// call must not overwrite it on the next frame.
		fader.ChangeCameraColorTo(Color.red, 0f);
		Host.Frame();
		Assert.Equal(Color.red, cam.backgroundColor);
	}

	[Fact]
	public void ButtonMoversPressLeaveComeBackAndRelease()
	{
		RectTransform label = new GameObject("Label", typeof(RectTransform)).GetComponent<RectTransform>();
		label.anchoredPosition = new Vector2(10f, 20f);
		ButtonObjectMover mover = Make<ButtonObjectMover>(m => { m.objectToMove = label.gameObject; m.pressedObjectPivot = new Vector2(0.5f, 0.6f); });
		ButtonObjectsMover movers = Make<ButtonObjectsMover>(m => { m.objectsToMove = new[] { label.gameObject }; m.offset = new Vector2(0f, -5f); });

		mover.SendMessage("OnButtonDown");
		Assert.Equal(new Vector2(0.5f, 0.6f), label.pivot);
		mover.SendMessage("OnButtonUp");
		Assert.Equal(new Vector2(0.5f, 0.5f), label.pivot);

		// Hovering alone moves nothing, and a press shifts the label by the offset to (10, 15).
		// Leaving while pressed restores it, coming back while still pressed shifts it again, and
		// release restores it.
		movers.SendMessage("OnPointerEnter");
		Assert.Equal(new Vector2(10f, 20f), label.anchoredPosition);
		movers.SendMessage("OnButtonDown");
		Assert.Equal(new Vector2(10f, 15f), label.anchoredPosition);
		movers.SendMessage("OnPointerExit");
		Assert.Equal(new Vector2(10f, 20f), label.anchoredPosition);
		movers.SendMessage("OnPointerEnter");
		Assert.Equal(new Vector2(10f, 15f), label.anchoredPosition);
		movers.SendMessage("OnButtonUp");
		Assert.Equal(new Vector2(10f, 20f), label.anchoredPosition);
	}

	[Fact]
	public void UIMessageHelperForwardsEachMessageAndIgnoresWhatIsMissing()
	{
		// An empty message name, an index past the array and a null target are all skipped, so
		// only the two named messages arrive, in order.
		Recorder target = Make<Recorder>();
		UIMessageHelper helper = Make<UIMessageHelper>(h =>
		{
			h.onAnimationCompleteMessage = "First";
			h.onAnimationCompleteGameobject = target.gameObject;
			h.onAnimationStartedMessage = "";
			h.onAnimationStartedGameobject = target.gameObject;
			h.anotherMessages = new[] { "Second", "" };
			h.anotherMessageTarget = target.gameObject;
		});

		helper.SendMessage("OnAnimationComplete");
		helper.SendMessage("OnAnimationStarted");
		helper.SendMessage("AnotherMessage", 0);
		helper.SendMessage("AnotherMessage", 1);
		helper.SendMessage("AnotherMessage", 5);
		helper.onAnimationCompleteGameobject = null;
		helper.SendMessage("OnAnimationComplete");

		Assert.Equal(new[] { "First", "Second" }, target.got);
	}

	[Fact]
	public void OneTimeScalerPulsesUpAndBackToRest()
	{
		OneTimeScaler scaler = Make<OneTimeScaler>(s => { s.scaleTime = 0.3f; s.scaleMultiplier = 1.5f; }, ui: true);

		// With scaleTime 0.3, the pulse peaks at 1.5 at 0.15 s and is back at rest by 0.35 s.
		scaler.ScaleUpNow();
		Host.Run(0.15f);
		Assert.Equal(1.5f, scaler.transform.localScale.x, 3);
		Host.Run(0.2f);
		Assert.Equal(Vector3.one, scaler.transform.localScale);
	}

	[Fact]
	public void ObjectAppearMovesToItsSpotEnablesScriptsAndGoesBack()
	{
		MainCamera();
		Recorder later = Make<Recorder>(r => r.enabled = false);
		ObjectAppear a = Make<ObjectAppear>(o =>
		{
			o.normPosInPortrait = new Vector2(0.5f, 0.75f);
			o.normPosInLanscape = new Vector2(0.25f, 0.5f);
			o.jumpXBeforeY = true;
			o.easeBackOut = true;
			o.whatToEnable = new MonoBehaviour[] { later };
			o.transform.position = new Vector3(3f, -4f, 0f);
		});

		// jumpXBeforeY sets x to its final 0 at once. y then eases to 2.5, and the whatToEnable
		// scripts are switched on only when the move ends, not at 0.25 s.
		a.AnimateAppearNow();
		Assert.Equal(0f, a.transform.position.x);
		Host.Run(0.25f);
		Assert.False(later.enabled);
		Host.Run(0.3f);
		Assert.Equal(new Vector3(0f, 2.5f, 0f), a.transform.position);
		Assert.True(later.enabled);

		a.AnimateDisappearNow();
		Host.Run(0.6f);
		Assert.Equal(new Vector3(0f, -4f, 0f), a.transform.position);

		// The landscape spot is (0.25, 0.5): x = (0.25 - 0.5) times a view 10 * 1920 / 1080 wide,
		// while lockY holds y at -4. StopAnimatingNow jumps to the end and enables the scripts at
		// once.
		Host.SetScreen(1920, 1080);
		a.lockY = true;
		later.enabled = false;
		a.AnimateAppearNow();
		a.StopAnimatingNow();
		Assert.Equal(new Vector3(-5f * 1920f / 1080f / 2f, -4f, 0f), a.transform.position);
		Assert.True(later.enabled);

		later.enabled = false;
		// With an inner sprite to ease, stopping enables the scripts only after that extra
		// animation, between 0.1 and 0.25 s.
		a.innerSprite = new GameObject("Inner");
		a.easeBackOutInnerSpr = true;
		a.StopAnimatingNow();
		Host.Run(0.1f);
		Assert.False(later.enabled);
		Host.Run(0.15f);
		Assert.True(later.enabled);
		Assert.Equal(0f, a.innerSprite.transform.position.y, 4);
	}

	[Fact]
	public void BitmapTextLaysOutGlyphsAndScoreFollowsAndPulses()
	{
		for (int i = 0; i < 10; i++)
			Host.AddResource("Fonts/big_" + i, new Sprite("big_" + i, 0.5f, 1f));
		ScoreController score = Make<ScoreController>(s =>
		{
			BitmapText text = s.GetComponent<BitmapText>();
			text.fontPath = "Fonts/";
			text.fontPrefix = "big_";
			text.spacing = 0.1f;
			text.spaceSpacing = 0.2f;
		});
		BitmapText bt = score.GetComponent<BitmapText>();
		Host.Frame();

		// Left-aligned centres fall at 0.25 for the first 0.5-wide glyph, then at 0.5 + 0.1
		// spacing + 0.25 = 0.85. The score change also pulses the scale to 1.1 and back.
		score.Score = 12;
		Assert.Equal("12", bt.Text);
		Assert.Equal(0.25f, bt.charObjects[0].transform.localPosition.x, 4);
		Assert.Equal(0.85f, bt.charObjects[1].transform.localPosition.x, 4);
		Host.Run(0.06f);
		Assert.Equal(1.1f, score.transform.localScale.x, 3);
		Host.Run(0.2f);
		Assert.Equal(1f, score.transform.localScale.x, 3);
		Assert.Equal(2, score.transform.childCount);

		score.ResetScore();
		Assert.Equal("0", bt.Text);

		bt.xAlign = BitmapText.XAlignment.Center;
		bt.Text = "12";
		Assert.Equal(-0.3f, bt.charObjects[0].transform.localPosition.x, 4);
		// Right-aligned, the last centre is -0.25. The space leaves a null slot and widens the gap
		// between centres from 0.6 to 0.8, which puts the first centre at -1.05.
		bt.xAlign = BitmapText.XAlignment.Right;
		bt.Text = "1 2";
		Assert.Null(bt.charObjects[1]);
		Assert.Equal(-1.05f, bt.charObjects[0].transform.localPosition.x, 4);
		Assert.Equal(-0.25f, bt.charObjects[2].transform.localPosition.x, 4);

		// At scale 2 the centres sit 0.7 apart in world units, not the 1.2 that doubling 0.6 would
		// give.
		score.transform.localScale = new Vector3(2f, 2f, 1f);
		bt.Text = "12";
		Assert.Equal(0.7f, bt.charObjects[1].transform.position.x - bt.charObjects[0].transform.position.x, 4);
	}

	[Fact]
	public void WaterMoverAdvancesItsOwnOffsetOneWidthASecond()
	{
		Material shared = new Material("water");
		SpriteRenderer other = Make<SpriteRenderer>(s => s.sharedMaterial = shared);
		WaterMover water = Make<WaterMover>(w => w.gameObject.AddComponent<SpriteRenderer>().sharedMaterial = shared);

		// The water's own material moves one full width in a second, while the shared material
		// that the other renderer also uses stays at 0.
		Host.Run(1f);

		Assert.Equal(1f, water.GetComponent<SpriteRenderer>().material.mainTextureOffset.x, 3);
		Assert.Equal(0f, shared.mainTextureOffset.x);
	}

	[Fact]
	public void FPSCounterShowsFrameTimeAndLivesThroughASceneLoad()
	{
		Host.RegisterScene("Empty", () => { });
		FPSCounter counter = Make<FPSCounter>();

		// At 60 frames a second a frame takes 16.7 ms. The counter object survives loading the
		// empty scene and keeps drawing the same label.
		Host.Run(2f);
		Assert.Equal(new[] { "16.7 ms (60 fps)" }, Host.Labels);

		Host.LoadScene("Empty");
		Host.Frame();
		Assert.True(counter != null);
		Assert.Equal(new[] { "16.7 ms (60 fps)" }, Host.Labels);
	}

	[Fact]
	public void SecurePlayerPrefsDemoSavesLogsAndReadsBackEachValue()
	{
		Make<SecurePlayerPrefsDemo>();
		Host.Frame();

		Assert.Equal(new[] { "0.1", "True", "100", "amazing!", "True", "10", "tester" },
			Output.Trim().Split('\n').Select(l => l.Trim()).ToArray());
	}
}
