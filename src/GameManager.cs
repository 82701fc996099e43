/*
 * Runs the game flow. StartGame fades, switches from the menu camera to the main camera and
 * enables interaction. Update locks and hides the cursor only while in game. Once all three
 * TakePlace targets report isPlaced, it freezes the score, shows the score menu and saves any new
 * best to PlayerPrefs. Escape reloads the scene during play and quits otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
	public static bool allowInteraction = false;
	private bool inStart;

	public Camera menuCamera;
	public Camera mainCamera;
	public Menu gameMenu;
	public Menu scoreMenu;
	private bool inGame;

	public TakePlace china;
	public TakePlace greek;
	public TakePlace column;
	private bool gameEnded;

	public Text scoreText;
	public Text bestScoreText;

	public int bestScore;

	private void Start()
	{
		// -1000000 marks that no best exists yet, so the first finished game always sets the best,
		// even with a negative score.
		bestScore = PlayerPrefs.GetInt("BestScore", -1000000);
		allowInteraction = false;
	}

	private void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(inGame)
			{
				Restart();
			}
			else
			{
				Application.Quit();
			}
		}

		if(inGame && Cursor.lockState == CursorLockMode.None) 
		{
			Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
		}
		else if(!inGame && Cursor.lockState == CursorLockMode.Locked)
		{
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
		}

		// gameEnded makes this block run only once per scene load.
		if(!gameEnded && china.isPlaced && column.isPlaced && greek.isPlaced)
		{
			gameEnded = true;
			ScoreManager.instance.blockScore = true;
			MenuManager.instance.ShowMenu(scoreMenu);
			allowInteraction = false;
			inGame = false;

			scoreText.text = ScoreManager.instance.score.ToString();

			if(ScoreManager.instance.score > bestScore || bestScore == -1000000)
			{
				bestScore = ScoreManager.instance.score;
				bestScoreText.text = bestScore.ToString();
				PlayerPrefs.SetInt("BestScore", bestScore);
				PlayerPrefs.Save();
			}
			else
			{
				bestScoreText.text = bestScore.ToString();
			}
		}
	}

	public void Restart()
	{
		SceneManager.LoadScene(Application.loadedLevelName);
	}

	public void StartGame()
	{
		if(!inStart)
		{
			StartCoroutine(StartGameAnim());
		}
	}

    private IEnumerator StartGameAnim()
	{
		inStart = true;
		MenuManager.instance.Fade(true);
		// The cameras switch after a 1.1 second wait that follows the fade to dark.
		yield return new WaitForSeconds(1.1f);
		menuCamera.enabled = false;
		mainCamera.enabled = true;
		allowInteraction = true;
		MenuManager.instance.ShowMenu(gameMenu);
		inGame = true;
		MenuManager.instance.Fade(false);
		inStart = false;
	}

	public void Pause()
	{
	}
}
