/*
 * Moves a passenger between the bus and the stop. Each frame it checks whether the object tagged
 * "Vehicle" has a speed under 2 and whether VehicleScript reports busOnStop. If `In` is true, the
 * passenger walks toward the vehicle and schedules the door to open once. If `In` is false, the
 * passenger walks straight ahead. When a boarding passenger touches the vehicle, it plays
 * "Ascending". After 1.3 s it shows seated characters inside the bus and destroys itself.
 */
using UnityEngine;

public class TPassengers : MonoBehaviour {

	public float speed=1.5f;
	Animator anim;
	public bool In;
	int count;
	/// <summary>
	/// Each passenger's Start overwrites this, so with several passengers it holds the last one
	/// started.
	/// </summary>
	public static TPassengers Instance;
	bool once;
	bool PassengerActive;
	bool check;
	RCC_CarControllerV3 rcc;
	// Use this for initialization
	void Start () {
		Instance = this;
		anim = GetComponent<Animator> (); 
		check = false;
		once = true;
	}
	
	// Update is called once per frame
	void Update () {

		// `once` turns false on contact with the vehicle, so walking stops during the 1.3 s before
		// destruction.
		if(In && once){

			if (GameObject.FindGameObjectWithTag ("Vehicle").GetComponent<RCC_CarControllerV3> ().speed < 2  && VehicleScript.Instance.busOnStop  ) 
			{	

				WalkIn ();

				// This branch runs every frame the bus waits; `check` limits it to a single
				// DoorOpenFunc invoke per passenger.
				if (check == false) 
				{
					Invoke ("DoorOpenFunc", 3f);
					check = true;
				}

			} 
			else 
			{
				anim.Play ("Idle");
			}
		}
		else if(In==false)
		{
			if (GameObject.FindGameObjectWithTag ("Vehicle").GetComponent<RCC_CarControllerV3> ().speed < 2  && VehicleScript.Instance.busOnStop  )
			{	
				WalkOut ();
			}

		}
	}

	void DoorOpenFunc(){

		VehicleScript.Instance.DoorOpen ();
	}

	void WalkIn() {

		anim.Play ("Walk");

		// The step is in local space, so it follows the facing set by the previous frame's LookAt;
		// at speed 1.5 that is 1.5 units per second.
		transform.Translate (Vector3.forward*Time.deltaTime*speed);

		transform.LookAt (GameObject.FindGameObjectWithTag ("Vehicle").gameObject.transform.GetChild (0).transform.position);

	}

	void WalkOut() {
		anim.Play ("Walk");

		transform.Translate (Vector3.forward*Time.deltaTime*speed);

	}

	void OnTriggerEnter (Collider col){

		// Only incoming passengers board; outgoing ones ignore the vehicle trigger.
		if( In==true && col.gameObject.tag == "Vehicle") 
		{
			once = false;
			print ("OnTriggerEnter...");
			anim.Play ("Ascending");
			print ("Ascending");
			Invoke ("DestroyPassenger", 1.3f);

		}
			
	}

	public void DestroyPassenger(){

		// Shows the first two children of `characters`, whichever passenger boarded.
		VehicleScript.Instance.characters.gameObject.transform.GetChild (0).gameObject.SetActive (true);
		VehicleScript.Instance.characters.gameObject.transform.GetChild (1).gameObject.SetActive (true);

		Destroy (gameObject);

	}

	void DoorCloseFunc(){
		VehicleScript.Instance.DoorClose ();
	}


}
