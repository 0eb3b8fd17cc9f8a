using UnityEngine;

/// <summary>
/// Loads scenes by name ("mainmenu", "test1", "tutorial") and tells which one is loaded.
/// </summary>
public static class SceneLoader
{
	public static void LoadScene(string sceneName)
	{
		Application.LoadLevel(sceneName);
	}

	public static string LoadedLevelName()
	{
		return Application.loadedLevelName;
	}
}
