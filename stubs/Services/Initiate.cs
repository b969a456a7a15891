// Stand-in for the scene fade package's Initiate, written for this project: no fade, the scene
// loads at the end of the frame.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Initiate
{
    public static void Fade(string scene, Color color, float multiplier)
    {
        Engine.Log("fade: " + scene);
        SceneManager.LoadScene(scene);
    }
}
