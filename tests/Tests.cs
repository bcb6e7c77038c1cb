/*
 * xUnit tests that run the game's scripts in the example's scene and check their timing and state:
 * the pick-up stop's fare, door and release, boarding, the drop-off by level, crashes, time-over
 * and the shop lock. They share Program's static fields, the stub engine's object list and
 * PlayerPrefs, so test parallelization is turned off for the assembly. Each test clears
 * PlayerPrefs and calls Scene, which resets the clock and objects.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Each test lays out the example's scene and runs it as the example does, one frame of 0.1 s at a time.
public class Tests {

	/// <summary>
	/// Lays out a fresh scene with saved values cleared, optionally on the road 100 from both stops
	/// so neither trigger fires, sets the speed and runs one frame, leaving the clock at 0.1.
	/// </summary>
	static VehicleScript Start (float speed, bool onRoad = false) {
		PlayerPrefs.DeleteAll ();
		Program.Scene ();
		if (onRoad)
			Program.bus.transform.position = new Vector3 (0, 0, 100);
		Program.car.speed = speed;
		Program.Frame ();
		return Program.bus.GetComponent<VehicleScript> ();
	}

	/// <summary>
	/// Stops at the first frame end at or past the target: with 0.1 s steps, a target of 9.95 ends
	/// near 10.0.
	/// </summary>
	static void RunTo (float time) {
		while (Time.time < time)
			Program.Frame ();
	}

	static bool Shown (GameObject parent, int child) => parent.transform.GetChild (child).gameObject.activeSelf;

	[Fact]
	public void PickUpStopPaysClosesTheDoorAndReleasesTheBus () {
		// Engine.Frame writes to the error stream when an Invoke names a missing method, so the
		// test captures that stream and expects it empty.
		var errors = new System.IO.StringWriter ();
		System.Console.SetError (errors);
		var vehicle = Start (0);
		RunTo (9.95f);
		Assert.Null (vehicle.coins_Text.text);
		// The 50-coin fare lands in a frame ending between 10.0 and 10.2 s at the stop.
		RunTo (10.15f);
		Assert.Equal ("50", vehicle.coins_Text.text);
		RunTo (12.15f);
		Assert.Equal ("DoorClose", Program.bus.GetComponent<Animator> ().state);
		Assert.False (vehicle.rccMainCamera.activeSelf);
		RunTo (15.15f);
		Assert.False (Program.pick.GetComponent<BoxCollider> ().enabled);
		Assert.True (Shown (Program.drop, 0) && Shown (Program.drop, 1));
		Assert.True (vehicle.rccMainCamera.activeSelf);
		Assert.Empty (errors.ToString ());
	}

	[Fact]
	public void PassengerWalksInOnlyWhileTheBusIsSlowThenBoards () {
		// At speed 2 the passenger stays idle; at 1.9 it sets off, so the limit lies between.
		Start (2);
		var passenger = Program.passenger;
		var door = Program.bus.transform.GetChild (0).position;
		float away = Vector3.Distance (passenger.transform.position, door);
		RunTo (1);
		Assert.Equal ("Idle", passenger.GetComponent<Animator> ().state);
		Assert.Equal (away, Vector3.Distance (passenger.transform.position, door));
		Program.car.speed = 1.9f;
		Program.Frame ();
		float setOff = Time.time;
		Assert.Equal ("Walk", passenger.GetComponent<Animator> ().state);
		Assert.True (Vector3.Distance (passenger.transform.position, door) < away);
		// The door opens between 2.85 and 3.15 s after the passenger sets off.
		RunTo (setOff + 2.85f);
		Assert.Null (Program.bus.GetComponent<Animator> ().state);
		RunTo (setOff + 3.15f);
		Assert.Equal ("DoorOpen", Program.bus.GetComponent<Animator> ().state);
		Assert.False (Shown (Program.characters, 0));
		RunTo (9);
		Assert.True (passenger == null);
		Assert.True (Shown (Program.characters, 0) && Shown (Program.characters, 1));
	}

	[Theory]
	[InlineData (3, "0 2")]
	[InlineData (12, "0 1 2 3")]
	[InlineData (13, "")]
	public void DropOffStopLetsTheLevelsPassengersOutAndCompletesTheLevel (int level, string passengers) {
		var vehicle = Start (0);
		PlayerPrefs.SetInt ("Level", level);
		Program.Route ();
		var shown = Enumerable.Range (0, 4).Where (i => Shown (Program.passengerOut, i)).ToList ();
		Assert.Equal (passengers, string.Join (" ", shown));
		Assert.All (shown, i => Assert.True (Program.passengerOut.transform.GetChild (i).position.x > Program.drop.transform.position.x + 2));
		// 130 coins once both stops are served.
		Assert.Equal ("130", vehicle.coins_Text.text);
		Assert.True (Program.levelCompletePanel.activeSelf);
		Assert.Equal (level + 1, PlayerPrefs.GetInt ("Level"));
		// Still in the drop trigger, the bus stays released.
		RunTo (Time.time + 1);
		Assert.False (Program.bus.GetComponent<Rigidbody> ().isKinematic);
	}

	[Theory]
	[InlineData ("Traffic", true, false)]
	[InlineData ("VehicleTraffic", false, true)]
	[InlineData ("Untagged", false, false)]
	public void CrashStopsTheBusAndEndsTheGameAfterSixSeconds (string tag, bool busFrozen, bool carFrozen) {
		Start (30, true);
		var car = new GameObject ("Car") { tag = tag };
		var body = car.AddComponent<Rigidbody> ();
		Program.bus.SendMessage ("OnCollisionEnter", new Collision { gameObject = car });
		bool crashed = busFrozen || carFrozen;
		Assert.Equal (busFrozen, Program.bus.GetComponent<Rigidbody> ().isKinematic);
		Assert.Equal (carFrozen, body.isKinematic);
		Assert.Equal (!crashed, Program.car.enabled);
		RunTo (5.95f);
		Assert.False (Program.gameOverPanel.activeSelf);
		RunTo (7);
		Assert.Equal (crashed, Program.gameOverPanel.activeSelf);
		Assert.Equal (crashed, Program.bus.GetComponent<Rigidbody> ().isKinematic);
	}

	[Fact]
	public void TimeOverFreezesTheBusAndEndsTheGameHalfASecondLater () {
		Start (10, true).TimeOver ();
		Assert.True (Program.bus.GetComponent<Rigidbody> ().isKinematic);
		Assert.False (Program.car.enabled);
		RunTo (0.45f);
		Assert.False (Program.gameOverPanel.activeSelf);
		RunTo (0.65f);
		Assert.True (Program.gameOverPanel.activeSelf);
	}

	[Theory]
	[InlineData (false)]
	[InlineData (true)]
	public void ShopItemStaysLockedUntilSavedAsUnlocked (bool unlocked) {
		PlayerPrefs.DeleteAll ();
		if (unlocked)
			PlayerPrefs.SetString ("Rifle", "Unlocked");
		Program.Scene ();
		Engine.Frame (0.1f);
		Assert.Equal (unlocked, Program.shopLock == null);
		Assert.Equal (!unlocked, Program.weaponMoney.activeSelf);
		Assert.Equal (unlocked, Program.select.GetComponent<Image> ().enabled);
	}
}
