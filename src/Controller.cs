/*
 * Holds the game's contenders and live corpses, copies the time since level load into Info each
 * frame, and toggles pause on Escape.
 */
using System.Collections.Generic;
using UnityEngine;

public class Controller : MonoBehaviour
{


    [Header("State")]
    public Contender[] contender;

    public List<Corpse> corpse;


    [Header("Requirement")]
    public GameObject gameUI;
    public GameObject popupMenu;


    bool pause;


    void Update()
    {
        Info.gameTime = Time.timeSinceLevelLoad;


        if (Input.GetKeyDown(KeyCode.Escape))
            Pause();
    }


    void Pause()
    {
        // pause still holds the previous state here, so timeScale and gameUI follow the old value
        // while popupMenu follows the flipped one.
        Time.timeScale = pause.ToInt();

        gameUI.SetActive(pause);

        pause = !pause;
        popupMenu.SetActive(pause);
    }
}
