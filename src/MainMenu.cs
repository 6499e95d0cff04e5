/*
 * Runs the main menu: one canvas child is shown at a time, and each switch pushes the window left
 * behind onto activity so Escape or Return can step back. Options cycle through optionText and
 * persist in PlayerPrefs as option plus their index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour {

	[Header("State")]
	public List<GameObject> activity;

	[Header("Requirement")]
    public Transform canvas;
    public Transform optionWindow;

	// Internal
	private GameObject windowOld;
	private string[][] optionText = new string[][] { new [] {
		"On", "Off"
	} };

    private void Start() {
		// Enter colours are set only on the first menu load; Interface's static fields keep them
		// afterwards.
		if (Engine.firstRun) {
			Interface.colorEnter = new Color(0.8f, 0.8f, 0.8f);
			Interface.colorEnterText = Color.white;
		}
		OptionUpdateAll();
		WindowShow(0);
		Engine.firstRun = false;
    }

	private void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Return();
		}
	}

	public void AIType(int type) {
		if (type < 0) {
			// The int Random.Range excludes 3, so a negative type picks plan 0, 1 or 2.
			type = Random.Range(0, 3);
		}
		Info.aiType = type;
		GameStart();
	}

	public void GameStart() {
		WindowLoading();
		Engine.SceneLoad(1);
	}

	public void Quit() {
		Engine.Quit();
	}

    public void OptionSet(Text text)
    {
        // The row's index under its grandparent is the option id, so rows must stay in optionText
        // order; values wrap, 0 (On) then 1 (Off) then 0.
        int id = text.transform.parent.parent.GetSiblingIndex();
        int value = OptionValue(id);
        value = (value + 1) % optionText[id].Length;
        PlayerPrefs.SetInt("option" + id, value);
        OptionUpdate(text, id, value);
    }

	private void OptionUpdate(Text text, int id, int value) {
		text.text = optionText[id][value];
	}

	private void OptionUpdateAll() {
        int id = 0;
        foreach (Transform transform in optionWindow)
        {
			OptionUpdate(transform.GetComponentInChildren<Text>(), id, OptionValue(id));
			id++;
        }
    }

	private int OptionValue(int id) {
		return PlayerPrefs.GetInt("option" + id);
	}

    public void PointerEnter(Image image) {
        Interface.PointerEnter(image);
    }

    public void PointerExit() {
        Interface.PointerExit();
    }

	private void WindowLoading() {
		WindowShow(1);
	}

	public void WindowShow(GameObject obiekt) {
		obiekt.SetActive(true);
		if (windowOld) {
			windowOld.SetActive(false);
			// Return shows a window that is already in the history, so it is not pushed again
			// before Return removes it.
			if (!activity.Contains(obiekt)) {
				activity.Add(windowOld);
			}
		}
		windowOld = obiekt;
		PointerExit();
	}

	private void WindowShow(int id) {
		WindowShow(canvas.GetChild(id).gameObject);
	}

	public void Return() {
		int count = activity.Count;
		if (count == 0) {
			return;
		}
		GameObject target = activity[count - 1];
		WindowShow(target);
		activity.Remove(target);
	}
}
