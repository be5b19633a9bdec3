/*
 * Exposes one public method that loads the scene named Menu.
 */
using UnityEngine;

public class ChangeScenes : MonoBehaviour {

	public void MenuScene()
	{
		Application.LoadLevel ("Menu");
	}
}
