// Stand-in for the Unity engine (UnityEngine.SceneManagement), written for this project.
namespace UnityEngine.SceneManagement;

public static class SceneManager
{
    public static void LoadScene(string sceneName)
    {
        Engine.Log("load scene: " + sceneName);
        Engine._pendingLoad = sceneName;
    }
}
