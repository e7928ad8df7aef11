/*
 * Reloads the active scene by build index, replacing all loaded scenes, on the frame the
 * configured key goes down.
 */
using UnityEngine;
using UnityEngine.SceneManagement; // The namespace providing scene management

public class ReloadSceneOnKeyDown : MonoBehaviour {
	
	public KeyCode reloadKey = KeyCode.R;

	void Update () {
		if (Input.GetKeyDown(reloadKey)) {
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex,  LoadSceneMode.Single);
		}
	}
}
