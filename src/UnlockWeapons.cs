/*
 * Removes a weapon's lock overlay at start when its saved state is unlocked, showing the select
 * image instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockWeapons : MonoBehaviour {

	public  GameObject select;
	public GameObject weaponMoney;
	public  GameObject image;
	// Use this for initialization
	void Start () {
		
		// The key is the parent's name, and a missing key reads as "locked".
		if (PlayerPrefs.GetString (transform.parent.gameObject.name, "locked") == "Unlocked") 
		{

			GetComponent<Image> ().enabled = false;
			select.GetComponent<Image> ().enabled = true;
			weaponMoney.SetActive (false);
			image.SetActive (false);
			Destroy (gameObject);

		}

	}

}
