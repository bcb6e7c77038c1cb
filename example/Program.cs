// The start: plays Unity's part for the game's scripts. It lays out the scene in code, runs the frame
// loop, plays the driver and delivers the trigger and collision messages that Unity's physics would.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program {

	/// <summary>
	/// Shared with the tests, which read them after Scene; each call to Scene makes new objects and
	/// points these fields at them.
	/// </summary>
	public static GameObject bus, passenger, characters, passengerOut, pick, drop, gameOverPanel, levelCompletePanel, shopLock, select, weaponMoney;
	public static RCC_CarControllerV3 car;
	static GameObject[] cameras;
	static Text coins;
	/// <summary>
	/// Set when the passenger first gets within 0.5 of the bus's first child, so OnTriggerEnter
	/// goes out once per scene; Scene clears it.
	/// </summary>
	static bool reached;
	/// <summary>
	/// The status line last printed; Frame prints again only when it differs.
	/// </summary>
	static string shown;

	// route LEVEL | crash TAG | timeover | cam | shop
	public static void Main (string[] args) {

		string scene = args.Length > 0 ? args[0] : "route";
		Scene ();
		if (scene == "route") {
			// The level comes from the second argument, 1 if absent.
			PlayerPrefs.SetInt ("Level", args.Length > 1 ? int.Parse (args[1]) : 1);
			Route ();
		} else if (scene == "shop") {
			// One engine frame runs every script's Start, the shop lock's included, without the
			// stop and boarding messages that Frame adds.
			Engine.Frame (0.1f);
			Console.WriteLine ("shop item " + (shopLock == null ? "unlocked" : "locked") + ", price " + (weaponMoney.activeSelf ? "shown" : "hidden") + ", select " + (select.GetComponent<Image> ().enabled ? "shown" : "hidden"));
		} else {
			// On the road, away from both stops.
			bus.transform.position = new Vector3 (0, 0, 100);
			// One frame first, so every script's Start has run before the crash, time-over or
			// camera call.
			Frame ();
			if (scene == "crash") {
				car.speed = 30;
				var other = new GameObject ("Car") { tag = args.Length > 1 ? args[1] : "Traffic" };
				other.AddComponent<Rigidbody> ();
				// No physics runs here, so the collision is handed to the bus's scripts directly.
				bus.SendMessage ("OnCollisionEnter", new Collision { gameObject = other });
			} else if (scene == "timeover")
				bus.GetComponent<VehicleScript> ().TimeOver ();
			else
				bus.GetComponent<VehicleScript> ().CamFunc ();
			// The end counts from the current time, 0.1 after the first frame: a crash then runs
			// frames to about 7.1 s, the other cases to about 1.1 s.
			for (float end = Time.time + (scene == "crash" ? 7 : 1); Time.time < end;)
				Frame ();
		}
	}

	// The driver: into the pick-up stop, waits for the release, then on to the drop-off stop.
	public static void Route () {

		// The bus starts inside the pick-up trigger, so every frame here sends OnTriggerStay while
		// the speed reads 5.
		car.speed = 5;
		while (Time.time < 1)
			Frame ();
		car.speed = 0;
		// Stopped, the bus waits for the pick-up collider to be switched off, which ends that
		// stop's trigger messages.
		while (pick.GetComponent<BoxCollider> ().enabled)
			Frame ();
		car.speed = 10;
		Frame ();
		// The speed moves nothing, so after one frame at 10 the driver sets the bus down at the
		// drop-off stop, inside its trigger.
		bus.transform.position = drop.transform.position;
		car.speed = 0;
		while (!levelCompletePanel.activeSelf)
			Frame ();
	}

	public static void Scene () {

		// Clears objects, pending Invokes and the clock, so each call starts from time 0;
		// PlayerPrefs stay as they were.
		Engine.Clear ();
		reached = false;
		shown = null;
		pick = Make ("BusStop_Pick", null, new Vector3 (0, 0, 0));
		drop = Make ("BusStop_Drop", null, new Vector3 (0, 0, 200));
		bus = Make ("Bus", null, pick.transform.position);
		bus.tag = "Vehicle";
		var vehicle = bus.AddComponent<VehicleScript> ();
		bus.AddComponent<Animator> ();
		bus.AddComponent<Rigidbody> ();
		car = bus.AddComponent<RCC_CarControllerV3> ();
		// Each of the stops and the bus gets a collider and two children, the first 1.5 along x
		// from it, the second on it; only the bus's children start active.
		foreach (var g in new[] { pick, drop, bus }) {
			g.AddComponent<BoxCollider> ();
			Make ("Child0", g, g.transform.position + new Vector3 (1.5f, 0, 0), g == bus);
			Make ("Child1", g, g.transform.position, g == bus);
		}
		pick.tag = pick.name;
		drop.tag = drop.name;
		cameras = new[] { Make ("rccMainCamera"), Make ("finishedCamera", null, default, false), Make ("stopCamera", null, default, false) };
		vehicle.rccMainCamera = cameras[0];
		vehicle.finishedCamera = cameras[1];
		vehicle.stopCamera = cameras[2];
		characters = vehicle.characters = Make ("characters");
		Make ("Seated0", characters, default, false);
		Make ("Seated1", characters, default, false);
		passengerOut = vehicle.passengerOut = Make ("passengerOut");
		// Beside the drop-off stop's door, facing away from the bus.
		for (int i = 0; i < 4; i++)
			Make ("PassengerOut" + i, passengerOut, drop.transform.position + new Vector3 (2, 0, i - 1.5f), false).transform.rotation = Quaternion.LookRotation (new Vector3 (1, 0, 0));
		// Starts 6 from the bus's first child at (1.5, 0, 0) and faces it.
		passenger = Make ("Passenger", null, new Vector3 (7.5f, 0, 0));
		passenger.GetComponent<TPassengers> ().In = true;
		passenger.transform.LookAt (bus.transform.GetChild (0).position);
		coins = vehicle.coins_Text = Make ("Coins").AddComponent<Text> ();
		var handler = Make ("GameOverAndComplete").AddComponent<GameOverAndCompleteHandler> ();
		gameOverPanel = handler.gameOverPanel = Make ("GameOverPanel", null, default, false);
		levelCompletePanel = handler.levelCompletePanel = Make ("LevelCompletePanel", null, default, false);
		Make ("LevelComplete").AddComponent<LevelComplete> ();
		var item = Make ("Rifle");
		shopLock = Make ("Lock", item);
		shopLock.AddComponent<Image> ();
		var unlock = shopLock.AddComponent<UnlockWeapons> ();
		select = unlock.select = Make ("Select", item);
		select.AddComponent<Image> ().enabled = false;
		weaponMoney = unlock.weaponMoney = Make ("Price", item);
		unlock.image = Make ("LockImage", item);
	}

	// A passenger's name gives it a TPassengers and an Animator.
	static GameObject Make (string name, GameObject parent = null, Vector3 at = default, bool active = true) {

		var g = new GameObject (name);
		g.transform.parent = parent?.transform;
		g.transform.position = at;
		g.SetActive (active);
		// The PassengerOut figures match this test too and get both components.
		if (name.StartsWith ("Passenger")) {
			g.AddComponent<TPassengers> ();
			g.AddComponent<Animator> ();
		}
		return g;
	}

	// One frame of 0.1 s, then the physics' messages, then a line of what the player sees when it changed.
	public static void Frame () {

		Engine.Frame (0.1f);
		// A stop's trigger message goes out each frame while its collider is enabled and the bus
		// is less than 1 from it.
		foreach (var stop in new[] { pick, drop }) {
			var box = stop.GetComponent<BoxCollider> ();
			if (box.enabled && Vector3.Distance (bus.transform.position, stop.transform.position) < 1)
				bus.SendMessage ("OnTriggerStay", box);
		}
		// passenger == null is also true once the passenger is destroyed, through the stub's == on
		// Object.
		if (passenger != null && !reached && Vector3.Distance (passenger.transform.position, bus.transform.GetChild (0).position) < 0.5f) {
			reached = true;
			passenger.SendMessage ("OnTriggerEnter", bus.GetComponent<BoxCollider> ());
		}
		var outs = Enumerable.Range (0, 4).Where (i => passengerOut.transform.GetChild (i).gameObject.activeSelf).ToList ();
		string now = "passenger " + (passenger == null ? "gone" : passenger.GetComponent<Animator> ().state ?? "-")
			+ ", door " + (bus.GetComponent<Animator> ().state ?? "-")
			+ ", cameras " + string.Join ("+", cameras.Where (c => c.activeSelf).Select (c => c.name))
			+ ", coins " + (coins.text ?? "0")
			+ ", seated " + Enumerable.Range (0, 2).Count (i => characters.transform.GetChild (i).gameObject.activeSelf)
			+ ", out [" + string.Join (" ", outs) + "]"
			+ ", panel " + (gameOverPanel.activeSelf ? "game over" : levelCompletePanel.activeSelf ? "level complete" : "none")
			+ ", Level " + PlayerPrefs.GetInt ("Level");
		if (now == shown)
			return;
		shown = now;
		var walked = outs.Select (i => i + ":" + (passengerOut.transform.GetChild (i).position.x - drop.transform.position.x - 2).ToString ("0.0") + "m");
		Console.WriteLine (Time.time.ToString ("0.0") + "s " + now + (outs.Count > 0 ? ", walked " + string.Join (" ", walked) : ""));
	}
}
