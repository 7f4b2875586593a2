/*
 * Exercises single game components, and the test scene they sit in, by building them on bare
 * objects, stepping frames through Host and GameHarness, and asserting on the state they leave
 * behind. Most tests start from Host.Reset; the truck viewer test boots the game instead because
 * it needs the truck list from Database. Static state outlives a test: Freezer's ignore and
 * behaviour lists, TrickMachineOwner.Library, the working folder and Shader.globalMaximumLOD. The
 * tests that change these put them back, in finally blocks where an assertion could fail first.
 * Log wraps any step whose logged exceptions should fail the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameEntities;
using UnityEngine;
using Xunit;

// The tools and components put on objects in the stand-in and run frame by frame.
public class ToolTests
{
	// Runs the action with the game's log captured; fails if an exception was logged.
	static string Log(Action action)
	{
		string log = GameHarness.Log(action);
		Assert.DoesNotContain("Exception: ", log);
		return log;
	}

	/// <summary>
	/// Sets exactly one touch and advances one frame, so a sequence of calls plays a gesture at one
	/// phase per frame.
	/// </summary>
	static void Touch(TouchPhase phase, float x, float y)
	{
		Input.SetTouches(new Touch { phase = phase, position = new Vector2(x, y) });
		Host.Step();
	}

	static T Make<T>(string name) where T : Component { return new GameObject(name, typeof(T)).GetComponent<T>(); }

	[Fact]
	public void FreezerHoldsTheSceneAndRestoresWhatWasThere()
	{
		Host.Reset();
		Freezer.BulletTime(0);
		// Each body checks a different rule: the moving one must get its velocities back, the
		// kinematic one must stay kinematic after unfreezing, and the ignored one must never be
		// touched.
		Rigidbody moving = Make<Rigidbody>("truck"), still = Make<Rigidbody>("ramp"), ignored = Make<Rigidbody>("camera");
		moving.velocity = new Vector3(0, 0, 5);
		moving.angularVelocity = new Vector3(1, 0, 0);
		still.isKinematic = true;
		// Emitters, particle systems and spins come in pairs with one of each inactive. Unfreezing
		// must restore each one's earlier state rather than switch everything on, so sparks stays
		// disabled, fireworks stays stopped and off stays disabled.
		ParticleEmitter smoke = Make<ParticleEmitter>("smoke"), sparks = Make<ParticleEmitter>("sparks");
		sparks.enabled = false;
		ParticleSystem dust = Make<ParticleSystem>("dust"), fireworks = Make<ParticleSystem>("fireworks");
		dust.Play();
		ModelSpin spinning = Make<ModelSpin>("spin"), off = Make<ModelSpin>("off");
		off.enabled = false;
		Freezer.AddIgnore(ignored.gameObject);
		// Registering the ModelSpin type is what lets freezing disable spinning at all.
		Freezer.AddBehaviour(typeof(ModelSpin));
		try
		{
			Freezer.Frozen = true;
			Assert.True(Freezer.Frozen && moving.isKinematic && dust.isPaused);
			Assert.False(ignored.isKinematic || smoke.enabled || smoke.emit || spinning.enabled);

			Freezer.Frozen = false;
			Assert.False(Freezer.Frozen || moving.isKinematic);
			Assert.Equal(new Vector3(0, 0, 5), moving.velocity);
			Assert.Equal(new Vector3(1, 0, 0), moving.angularVelocity);
			Assert.True(still.isKinematic && smoke.enabled && smoke.emit && dust.isPlaying && spinning.enabled);
			Assert.False(sparks.enabled);
			Assert.False(fireworks.isPlaying);
			Assert.False(off.enabled);

			// A second unfreeze, or one after a freeze that left the bodies alone, keeps their
			// velocities.
			moving.velocity = new Vector3(0, 0, 1);
			// The velocity is now (0,0,1). If either of these unfreezes reapplied the saved
			// (0,0,5), the last assertion would catch it.
			Freezer.Frozen = false;
			Freezer.FreezeRigidbodies = false;
			Freezer.Frozen = true;
			Freezer.Frozen = false;
			Assert.Equal(new Vector3(0, 0, 1), moving.velocity);
		}
		finally
		{
			// Put back in finally so a failed assertion cannot leak these settings into later
			// tests.
			Freezer.FreezeRigidbodies = true;
			Freezer.RemoveIgnore(ignored.gameObject);
			Freezer.RemoveBehaviour(typeof(ModelSpin));
		}
	}

	[Fact]
	public void FlagHingesToTheNearestRigidbodyAboveIt()
	{
		Host.Reset();
		Rigidbody body = Make<Rigidbody>("body");
		body.transform.parent = Make<Rigidbody>("truck").transform;
		GameObject flag = Make<Flag>("flag").gameObject;
		flag.transform.parent = new GameObject("pole").transform;
		// The chain is truck > body > pole > flag, with rigidbodies on truck and body only, so the
		// nearest one above the flag is body, not truck.
		flag.transform.parent.parent = body.transform;
		GameObject loose = Make<Flag>("loose").gameObject;
		GameHarness.Frames(1);

		Assert.NotNull(flag.GetComponent<Rigidbody>());
		Assert.Same(body, flag.GetComponent<HingeJoint>().connectedBody);
		Assert.Equal(new Vector3(0, 1, 0.05f), flag.GetComponent<HingeJoint>().axis);
		// The loose flag has no rigidbody above it, so it is hinged to nothing.
		Assert.True(loose.GetComponent<HingeJoint>().connectedBody == null);
	}

	[Fact]
	public void TireRatesGiveEachLayerItsRateOrTheDefault()
	{
		// With none in the scene the rates come from the prefab: every layer the default.
		Host.Reset();
		TireRates.TireRateData[] table = TireRates.Rates;
		// With no TireRates component, every one of the 32 layer slots holds the same default
		// entry, so slot 31 and slot 0 are one object.
		Assert.True(table.Length == 32 && table[0] != null && table[31] == table[0]);

		Host.Reset();
		TireRates rates = new GameObject("TireRates", typeof(TireRates)).GetComponent<TireRates>();
		TireRates.TireRateData mud = new TireRates.TireRateData { layer = 12, tireDamper = 300 };
		rates.defaultRate = new TireRates.TireRateData { tireDamper = 500 };
		// The null entry is skipped. Layer 12 gets mud, and every other layer, including 0 and 13,
		// falls back to defaultRate.
		rates.rates = new[] { mud, null };
		table = TireRates.Rates;
		// A second read returns the same array, which shows the table is built once and kept.
		Assert.True(table[12] == mud && table[0] == rates.defaultRate && table[13] == rates.defaultRate && TireRates.Rates == table);
		GameHarness.Frames(1);
		Assert.Equal(60000f, rates.version114Rate.suspensionSpring);
	}

	[Fact]
	public void DragAndTracksFollowTheBodysSpeed()
	{
		Host.Reset();
		GameObject truck = new GameObject("truck", typeof(Rigidbody), typeof(CarController), typeof(AerodynamicResistance), typeof(TankTracks));
		Rigidbody body = truck.GetComponent<Rigidbody>();
		AerodynamicResistance drag = truck.GetComponent<AerodynamicResistance>();
		TankTracks tracks = truck.GetComponent<TankTracks>();
		tracks.tracks = Make<MeshRenderer>("tracks");
		body.velocity = new Vector3(0, 0, 10);
		drag.Initialise(body);
		GameHarness.Seconds(1f);
		// The expected force is 0.5 × 0.3 × 1.858 × 1.2041 × 100, about 33.56. The 100 matches the
		// speed of 10 squared.
		Assert.Equal(0.5f * 0.3f * 1.858f * 1.2041f * 100f, drag.dragForce, 3);

		body.velocity = new Vector3(0, 0, 0.01f);
		GameHarness.Frames(1);
		// At a speed of 0.01 the same product would be about 0.00003, yet the force is exactly 0,
		// so very low speeds yield no drag at all.
		Assert.Equal(0f, drag.dragForce);
		drag.DeInitialise();
		body.velocity = new Vector3(0, 0, 10);
		GameHarness.Frames(1);
		// Once DeInitialise has run, even a speed of 10 gives no force.
		Assert.Equal(0f, drag.dragForce);
	}

	[Fact]
	public void TrickCollisionDamagesTheTruckItHits()
	{
		Host.Reset();
		Make<TrickSettings>("settings");
		TrickMachineOwner truck = new GameObject("truck", typeof(TrickMachineOwner), typeof(Collider)).GetComponent<TrickMachineOwner>();
		Collider truckCollider = truck.GetComponent<Collider>();
		TrickCollision crate = new GameObject("crate", typeof(Collider), typeof(TrickCollision)).GetComponent<TrickCollision>();
		crate.trickMultiplier = 2;
		ContactPoint onTruck = new ContactPoint { thisCollider = crate.GetComponent<Collider>(), otherCollider = truckCollider };
		Collision hit = new Collision { relativeVelocity = new Vector3(0, 0, 10), contacts = new[] { onTruck } };
		// Library maps a collider to its truck's owner. It is static, so the finally block removes
		// the entry.
		TrickMachineOwner.Library[truckCollider] = truck;
		try
		{
			crate.OnCollisionEnter(hit);
			// A relative speed of 10 gives 10 × 0.001 × multiplier 2 = 0.02 damage.
			Assert.Equal(10 * 0.001f * 2, truck.Damage.Total, 5);
			// Not from the ignored layers, and not to a collider that is no truck's.
			crate.gameObject.layer = 11;
			crate.OnCollisionEnter(hit);
			crate.gameObject.layer = 0;
			onTruck.otherCollider = onTruck.thisCollider;
			crate.OnCollisionEnter(new Collision { relativeVelocity = hit.relativeVelocity, contacts = new[] { onTruck } });
			// The total is still 0.02, so neither the layer-11 hit nor the contact on a collider
			// outside Library added damage.
			Assert.Equal(10 * 0.001f * 2, truck.Damage.Total, 5);
		}
		finally { TrickMachineOwner.Library.Remove(truckCollider); }
	}

	[Fact]
	public void ModelSpinFollowsADragAndCoastsToAStop()
	{
		Host.Reset();
		Transform model = new GameObject("truck", typeof(ModelSpin)).transform;
		Touch(TouchPhase.Began, 100, 100);
		Touch(TouchPhase.Moved, 110, 100);
		// A 10-pixel drag turns the model by 2 degrees, which is 0.2 degrees per pixel.
		Assert.Equal(2f, model.eulerAngles.y, 2);
		GameHarness.Seconds(2f);
		float coasted = model.eulerAngles.y;
		Assert.InRange(coasted, 30f, 40f);
		GameHarness.Frames(5);
		// After two seconds of coasting, five more frames leave the angle unchanged, so the spin
		// has fully stopped.
		Assert.Equal(coasted, model.eulerAngles.y, 3);

		// Holding the finger still stops the spin.
		Touch(TouchPhase.Began, 100, 100);
		Touch(TouchPhase.Moved, 100, 150);
		Touch(TouchPhase.Stationary, 100, 150);
		Touch(TouchPhase.Stationary, 100, 150);
		Vector3 held = model.eulerAngles;
		GameHarness.Frames(5);
		Assert.True(Vector3.Distance(held, model.eulerAngles) < 0.001f);
	}

	[Fact]
	public void TruckViewersShowOneTruckAtATime()
	{
		GameHarness.Boot();
		string data = Application.persistentDataPath;
		Approval approval = new GameObject("approval", typeof(Approval)).GetComponent<Approval>();
		approval.approval = new GameObject("name", typeof(ScreenshotApproval)).GetComponent<ScreenshotApproval>();
		TruckInfo[] trucks;
		Database.Trucks(out trucks);
		// The working folder is saved here and restored in finally, because it is process-wide
		// state.
		string cwd = Directory.GetCurrentDirectory();
		string log;
		try
		{
			// As in the editor, where the working folder is where the screenshot goes.
			Directory.SetCurrentDirectory(data);
			log = Log(() =>
			{
				GameHarness.Frames(1);
				Assert.Equal(trucks[0].displayName, approval.approval.truckName);
				GameHarness.Key(KeyCode.RightArrow);
				GameHarness.Frames(1);
				GameHarness.Key(KeyCode.Alpha1);
				GameHarness.Frames(2);
			});
		}
		finally { Directory.SetCurrentDirectory(cwd); }
		// Exactly one CarController is left after switching, so the previous truck was removed.
		CarController shown = Assert.Single(UnityEngine.Object.FindObjectsOfType<CarController>());
		// The truck can match either by reference or by OID.
		Assert.True(shown.TruckInfo == trucks[1] || shown.TruckInfo.OID == trucks[1].OID);
		Assert.False(shown.purchaseRope.gameObject.activeSelf);
		// The screenshot goes to the Screenshots folder under the data path and is named after the
		// truck shown after the switch.
		Assert.Contains("Captured screenshot: " + Path.Combine(data, "Screenshots", trucks[1].displayName + ".png"), log);

		UnityEngine.Object.Destroy(approval.gameObject);
		new GameObject("test", typeof(TestTruckLoad));
		Log(() =>
		{
			GameHarness.Frames(1);
			GameHarness.Key(KeyCode.Space);
			GameHarness.Frames(1);
			Assert.Equal(2, Assert.Single(UnityEngine.Object.FindObjectsOfType<CarController>()).TruckInfo.OID);
			GameHarness.Key(KeyCode.U);
			GameHarness.Frames(1);
			Assert.NotNull(GameObject.Find("ui_button_drive"));
			GameHarness.Frames(6);
			Assert.Null(GameObject.Find("ui_button_drive"));
		});
	}

	[Fact]
	public void UITestTapsEachUIControlOnce()
	{
		Host.Reset();
		GameObject uiCamera = new GameObject("UICameraOrtho", typeof(Camera), typeof(UICameraOrtho));
		uiCamera.GetComponent<Camera>().orthographic = true;
		uiCamera.transform.position = new Vector3(0, 0, -10);
		var taps = new List<string>();
		string[] names = { "play", "options", "world" };
		// The name is copied into a loop-local, so each delegate captures its own value and not
		// the last one.
		for (int i = 0; i < names.Length; i++)
		{
			string name = names[i];
			GameObject button = new GameObject(name, typeof(UIButton3D), typeof(Collider));
			// Only the world button is off the UI layer.
			button.layer = name == "world" ? 0 : LayerMask.NameToLayer("UI");
			button.transform.position = new Vector3(i * 3 - 3, 0, 0);
			button.GetComponent<UIButton3D>().AddInputDelegate((ref POINTER_INFO ptr) => taps.Add(name));
		}
		new GameObject("monkey", typeof(UITest));
		GameHarness.Seconds(2.5f);
		taps.Sort();
		// The list is sorted because tap order is not part of the rule. Each UI-layer button is
		// tapped exactly once, and the world button never.
		Assert.Equal(new[] { "options", "play" }, taps);
	}

	[Fact]
	public void DebugScriptsDoTheirOneThing()
	{
		Host.Reset();
		TextMesh mesh = Make<TextMesh>("label");
		Make<TextTest>("text").mesh = mesh;
		Make<TestLOD>("lod");
		string log = Log(() => GameHarness.Frames(1));
		Assert.Equal("9999", mesh.text);
		Assert.Contains("SmartWatch: ", log);
		Assert.Equal(2, Shader.globalMaximumLOD);
		// globalMaximumLOD is global shader state, so it is reset to unlimited for the tests after
		// this one.
		Shader.globalMaximumLOD = int.MaxValue;

		// The web page hands the chosen skin's file to the viewer, whose message runs as a coroutine.
		CompetitionModelViewer viewer = Make<CompetitionModelViewer>("viewer");
		viewer.chassisMaterial = new Material((Shader)null);
		string skin = Path.Combine(GameHarness.NewDataFolder(), "skin.png");
		File.WriteAllBytes(skin, new Texture2D(16, 4).EncodeToPNG());
		viewer.StartCoroutine(viewer.GetFileName(skin));
		viewer.StartCoroutine(viewer.GetFileName(""));
		GameHarness.Frames(1);
		// The width is 16 even though the empty-name request was also started, so that request did
		// not replace the texture.
		Assert.Equal(16, viewer.chassisMaterial.mainTexture.width);
	}
}
