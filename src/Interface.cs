/*
 * Highlights one hovered UI image at a time: PointerEnter restores the previous one, saves the new
 * image's colour and its first Text's colour, then applies the enter colours; PointerExit restores
 * the saved colours and forgets the image.
 */
using UnityEngine;
using UnityEngine.UI;

public static class Interface {

	public static Color colorEnter, colorEnterText, colorExit, colorExitText;

	// Internal
	private static Image imageOld;
	private static Text[] textOld;

	public static void ColorEnterExit(Color image, Color text) {
		if (!imageOld) {
			return;
		}
		imageOld.color = image;
		foreach (Text t in textOld) {
			if (!t.raycastTarget) {
				t.color = text;
			}
		}
	}

	public static void PointerEnter(Image image) {
		PointerExit();
		imageOld = image;
		textOld = image.GetComponentsInChildren<Text>();
		colorExit = image.color;
		colorExitText = textOld[0].color;
		ColorEnterExit(colorEnter, colorEnterText);
	}

	public static void PointerExit() {
		ColorEnterExit(colorExit, colorExitText);
		imageOld = null;
		textOld = null;
	}

}
