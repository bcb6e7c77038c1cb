/*
 * Shows the game-over or level-complete panel on request, reached through the static Instance that
 * Start sets.
 */
using UnityEngine;

public class GameOverAndCompleteHandler : MonoBehaviour {

	public GameObject gameOverPanel, levelCompletePanel;
	public static GameOverAndCompleteHandler Instance;

	void Start () {
		Instance = this;
	}

	public void GameOverFunc () {

		gameOverPanel.SetActive (true);
	}

	public void LevelCompleteFunc () {

		levelCompletePanel.SetActive (true);
	}

}
