/*
 * Menu buttons that open a help page in the browser, restart the game, or load scene 0.
 */
using UnityEngine;

public class PopupMenu : MonoBehaviour
{
    public void Help()
    {
        Application.OpenURL("https://www.youtube.com/watch?v=rDukMsG6eu4");
    }

    public void Restart()
    {
        Engine.Restart();
    }

    public void Quit()
    {
        Engine.SceneLoad(0);
    }
}
