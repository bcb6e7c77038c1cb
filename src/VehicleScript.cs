/*
 * Drives the bus's stop sequences and crash handling. While the bus stays inside a "BusStop_Pick"
 * trigger, it sets busOnStop, which TPassengers polls, and queues a timed pick sequence once. That
 * sequence snaps the bus to the stop at 1.5 s, pays 50 coins at 10 s, closes the door at 12 s and
 * releases the bus at 15 s. The release also disables the pick trigger and reveals the drop stop.
 * A "BusStop_Drop" trigger queues the drop sequence, which ends in level completion. Hitting
 * traffic freezes play and calls the game-over handler after 6 s. Coins and the current level live
 * in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

public class VehicleScript : MonoBehaviour {

	/// <summary>
	/// rccMainCamera is switched off whenever the stop or finished view takes over.
	/// </summary>
	public GameObject rccMainCamera, finishedCamera, characters, passengerOut, stopCamera;
	public static VehicleScript Instance;
	public Text coins_Text;

	/// <summary>
	/// OnTriggerStay fires on every physics step, so camCheck and check latch the pick and drop
	/// sequences to be queued once each.
	/// </summary>
	bool camCheck, check, doorOpenCheck, doorCloseCheck;
	/// <summary>
	/// busOnStop is only ever set true in this class; nothing here resets it after leaving the
	/// stop.
	/// </summary>
	public bool busOnStop, stopCheck;

	Animator anim;
	// Use this for initialization
	void Start () {
		
		anim = GetComponent<Animator> ();
		Instance = this;
		doorOpenCheck = false;
		doorCloseCheck = false;
		camCheck = true;
		check = false;
		busOnStop = false;
		stopCheck = true;
		PlayerPrefs.GetString ("BusStop", "Pick");

	}

	// Update is called once per frame
	void Update () {
		
		
	}

	void OnTriggerEnter(Collider col){


	}

	void OnTriggerExit(Collider col){

	}

	void OnTriggerStay(Collider col) {
	
		if (col.gameObject.tag == "BusStop_Pick") {

			busOnStop = true;
			PlayerPrefs.SetString ("BusStop", "Park");

			// Pick timeline after first contact: kinematic snap and stop camera at 1.5 s, +50
			// coins at 10 s, door close at 12 s, release at 15 s.
			if (camCheck == true) {
				Invoke ("busStopFuncOn", 1.5f);
				Invoke ("CoinsCollection_Pick", 10f);
				Invoke ("DoorClose", 12f);
				Invoke ("busStopFuncOff", 15f);
				camCheck = false;
			}
		}
		if (col.gameObject.tag == "BusStop_Drop") {

			print ("BusStop_Drop");

			// Queues the drop sequence once: freeze at 0.8 s, snap at 1 s, door open at 2.5 s,
			// passengers out at 6 s, door close and 80 coins at 10 s, level complete and release at 12 s.
			if (check == false) {

				
					Invoke ("IsKinematicActive", 0.8f);
					Invoke ("DropFunc", 1f);
					Invoke ("DoorOpen", 2.5f);
					Invoke ("passengerOn", 6f);
					Invoke ("DoorClose", 10f);
					Invoke ("CoinsCollection_Drop", 10f);
					Invoke ("levelComplete", 12f);
					Invoke ("IsKinematicDeActive", 12f);
					check = true;
			}

		}

	}

	void OnCollisionEnter(Collision col){
		
		// A "Traffic" hit freezes this bus.
		if (col.gameObject.tag == "Traffic") {

			IsKinematicActive ();
			GetComponent<RCC_CarControllerV3> ().enabled = false;
			rccMainCamera.SetActive (false);
			finishedCamera.SetActive (true);
			Invoke ("GameOver", 6f);
		}

		// A "VehicleTraffic" hit freezes the other car's Rigidbody instead. Both cases stop
		// driving, switch cameras and end the game 6 s later.
		if (col.gameObject.tag == "VehicleTraffic") {

			col.gameObject.GetComponent<Rigidbody> ().isKinematic = true;
			GetComponent<RCC_CarControllerV3> ().enabled = false;
			rccMainCamera.SetActive (false);
			finishedCamera.SetActive (true);
			Invoke ("GameOver", 6f);
		}

	}

	void DropFunc(){
		
			rccMainCamera.SetActive (false);
			finishedCamera.SetActive (true);
		// Places the bus exactly on the drop marker's position and rotation, with the body already
		// kinematic from the 0.8 s step.
		transform.position = GameObject.FindGameObjectWithTag ("BusStop_Drop").transform.position;
		transform.rotation = GameObject.FindGameObjectWithTag ("BusStop_Drop").transform.rotation;
	}


	void busStopFuncOn(){

		// Kinematic first, so physics cannot push the bus while it sits snapped on the pick
		// marker.
		GetComponent<Rigidbody> ().isKinematic = true;
		rccMainCamera.SetActive (false);
		stopCamera.SetActive (true);
		transform.position = GameObject.FindGameObjectWithTag ("BusStop_Pick").transform.position;
		transform.rotation = GameObject.FindGameObjectWithTag ("BusStop_Pick").transform.rotation;
	}

	void passengerOn(){

		// Level chooses which of passengerOut's four children appear. For example, level 3 shows
		// children 0 and 2, and levels 7, 10 and 12 show all four. Any other value, including a
		// missing key read as 0, shows none.
		if (PlayerPrefs.GetInt ("Level") == 1) {

			passengerOut.gameObject.transform.GetChild (0).gameObject.SetActive (true);
			passengerOut.gameObject.transform.GetChild (1).gameObject.SetActive (true);
		} 
		else if (PlayerPrefs.GetInt ("Level") == 2) {

			passengerOut.gameObject.transform.GetChild (2).gameObject.SetActive (true);
			passengerOut.gameObject.transform.GetChild (3).gameObject.SetActive (true);

		} 
		else if (PlayerPrefs.GetInt ("Level") == 3) {

			passengerOut.gameObject.transform.GetChild (0).gameObject.SetActive (true);
			passengerOut.gameObject.transform.GetChild (2).gameObject.SetActive (true);
		} 
		else if (PlayerPrefs.GetInt ("Level") == 4) {

			passengerOut.gameObject.transform.GetChild (1).gameObject.SetActive (true);
			passengerOut.gameObject.transform.GetChild (3).gameObject.SetActive (true);
		}
		else if (PlayerPrefs.GetInt ("Level") == 5 || PlayerPrefs.GetInt ("Level") == 8) {

			passengerOut.gameObject.transform.GetChild (0).gameObject.SetActive (true);
			passengerOut.gameObject.transform.GetChild (2).gameObject.SetActive (true);
			passengerOut.gameObject.transform.GetChild (3).gameObject.SetActive (true);
		} 
		else if (PlayerPrefs.GetInt ("Level") == 6 || PlayerPrefs.GetInt ("Level") == 9 || PlayerPrefs.GetInt ("Level") == 11) {

			passengerOut.gameObject.transform.GetChild (1).gameObject.SetActive (true);
			passengerOut.gameObject.transform.GetChild (2).gameObject.SetActive (true);
			passengerOut.gameObject.transform.GetChild (3).gameObject.SetActive (true);
		}
		else if (PlayerPrefs.GetInt ("Level") == 7 || PlayerPrefs.GetInt ("Level") == 10 || PlayerPrefs.GetInt ("Level") == 12) {

			passengerOut.gameObject.transform.GetChild (0).gameObject.SetActive (true);
			passengerOut.gameObject.transform.GetChild (1).gameObject.SetActive (true);
			passengerOut.gameObject.transform.GetChild (2).gameObject.SetActive (true);
			passengerOut.gameObject.transform.GetChild (3).gameObject.SetActive (true);
		} 




	}

	void busStopFuncOff(){

		// Restores physics and the main camera after busStopFuncOn.
		GetComponent<Rigidbody> ().isKinematic = false;
		transform.GetChild (1).gameObject.SetActive (false);
		rccMainCamera.SetActive (true);
		// Turning off the pick trigger stops OnTriggerStay from re-marking this stop.
		GameObject.FindGameObjectWithTag ("BusStop_Pick").GetComponent<BoxCollider> ().enabled = false;
		// The drop stop's first two children are revealed here.
		GameObject.FindGameObjectWithTag ("BusStop_Drop").gameObject.transform.GetChild (0).gameObject.SetActive(true);
		GameObject.FindGameObjectWithTag ("BusStop_Drop").gameObject.transform.GetChild (1).gameObject.SetActive(true);
	}

	void passengerOff(){

		passengerOut.gameObject.transform.GetChild (0).gameObject.SetActive (false);
		passengerOut.gameObject.transform.GetChild (1).gameObject.SetActive (false);
		passengerOut.gameObject.transform.GetChild (2).gameObject.SetActive (false);
		passengerOut.gameObject.transform.GetChild (3).gameObject.SetActive (false);
	}

	void TimeScale() {

		Time.timeScale = 0;
	}
		
	void forTimeOverFunc(){

		rccMainCamera.SetActive (false);
		finishedCamera.SetActive (true);
		GameOverAndCompleteHandler.Instance.GameOverFunc ();
	}

	public void GameOver() {

		IsKinematicActive ();
		GetComponent<RCC_CarControllerV3> ().enabled = false;
		rccMainCamera.SetActive (false);
		finishedCamera.SetActive (true);
		GameOverAndCompleteHandler.Instance.GameOverFunc ();
	}

	public void TimeOver() {

		// Freezes at once, but waits 0.5 s before switching cameras and reporting game over.
		IsKinematicActive ();
		GetComponent<RCC_CarControllerV3> ().enabled = false;
		Invoke ("forTimeOverFunc", 0.5f);
	}

	void levelComplete(){
	
		// Both completion handlers are notified, in this order.
		GameOverAndCompleteHandler.Instance.LevelCompleteFunc ();
		LevelComplete.Instance.LevelCompleteFunc ();
	}

	void IsKinematicActive(){
		
		GetComponent<Rigidbody> ().isKinematic = true;
	}

	void IsKinematicDeActive(){

		GetComponent<Rigidbody> ().isKinematic = false;
	}

	/// <summary>
	/// Used both by the drop timeline at 2.5 s and by TPassengers 3 s after a passenger starts
	/// walking in.
	/// </summary>
	public void DoorOpen(){
		
		anim.Play ("DoorOpen");
		print("Door Open");
	}

	public void DoorClose(){

		anim.Play ("DoorClose");
		print("Door Close");
	}

	public void CamFunc(){

		anim.Play ("Cam");
		print("Camera position function active");
	}

	void CoinsCollection_Pick() {

		// Read, add and write back, then show the stored value. For example, 120 becomes 170 and
		// the label shows 170. The drop reward works the same way with 80.
		PlayerPrefs.SetInt ("Coins", PlayerPrefs.GetInt ("Coins", 0) + 50);
		coins_Text.text = PlayerPrefs.GetInt ("Coins", 0).ToString ();
	}

	void CoinsCollection_Drop() {

		PlayerPrefs.SetInt ("Coins", PlayerPrefs.GetInt ("Coins", 0) + 80);
		coins_Text.text = PlayerPrefs.GetInt ("Coins", 0).ToString ();
	}

}
