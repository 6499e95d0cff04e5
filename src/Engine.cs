/*
 * Keeps settings that outlive scene loads and switches scenes; Restart reloads the index stored in
 * scene, and IsMenu treats index 0 as the menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Engine {

	public static bool firstRun = true;
	public static int goldDistance = 6;
	public static int lumberDistance = 8;
	public static Vector2 screenHalf;
	public static int scene;

	public static void Quit() {
		Application.Quit();
	}

	public static void Restart() {
		SceneLoad(scene);
	}

	public static void SceneLoad(int id) {
		// Unfreezes time first, since a paused timeScale would carry into the loaded scene.
		Time.timeScale = 1;
		scene = id;
		SceneManager.LoadScene(id);
	}

	public static bool IsMenu() {
		return scene == 0;
	}

}
