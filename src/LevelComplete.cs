using UnityEngine;

public class LevelComplete : MonoBehaviour {

	public static LevelComplete Instance;

	void Start () {
		Instance = this;
	}

	// Saves the progress: the menu starts the next level.
	public void LevelCompleteFunc () {

		PlayerPrefs.SetInt ("Level", PlayerPrefs.GetInt ("Level") + 1);
	}

}
