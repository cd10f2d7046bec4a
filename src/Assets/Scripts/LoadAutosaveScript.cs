/*
 * On start, sets the "_loadAutosave" player flag to "1" and saves it before switching to
 * "LoadingScene".
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadAutosaveScript : MonoBehaviour
{
	private void Start()
	{
		GameDataScript gameData = GameDataScript.GetInstance ();
		gameData.SetPData ("_loadAutosave", "1");
		
		gameData.Save ();
		
		SceneManager.LoadScene ("LoadingScene");
	}
}
