/*
 * Extension methods shared by the scripts: the map lies on x and z, so a Vector2 (x, y) stands
 * for the world point (x, 0, y).
 */
using UnityEngine;

public static class Extends {

	public static Vector2 ToVector2(this Vector3 vector) {
		return new Vector2(vector.x, vector.z);
	}

	public static Vector3 ToVector3(this Vector2 vector) {
		return new Vector3(vector.x, 0, vector.y);
	}

	public static Vector3 RemoveY(this Vector3 vector) {
		return new Vector3(vector.x, 0, vector.z);
	}

	public static int ToInt(this bool value) {
		return value ? 1 : 0;
	}

	public static int Abs(this int value) {
		return System.Math.Abs(value);
	}

	public static float Abs(this float value) {
		return System.Math.Abs(value);
	}

	/// <summary>
	/// An ability's Name without spaces is the AbilitiesMethod method that casts it: "Armor Lv1"
	/// gives ArmorLv1.
	/// </summary>
	public static string RemoveSpace(this string text) {
		return text.Replace(" ", string.Empty);
	}

	public static bool Contains(this LayerMask mask, int layer) {
		return (mask.value & (1 << layer)) != 0;
	}

	public static bool IsArmy(GameObject gameObject) {
		return Info.general.layerArmy.Contains(gameObject.layer);
	}

}
