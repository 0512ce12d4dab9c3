/*
 * Extension methods that read a RectTransform's width and height from sizeDelta and set its height
 * while keeping its width.
 */
using UnityEngine;

public static class RectTransformExtensions {
	public static float GetWidth(this RectTransform rect) {
		return rect.sizeDelta.x;
	}

	public static float GetHeight(this RectTransform rect) {
		return rect.sizeDelta.y;
	}

	public static void SetHeight(this RectTransform rect, float height) {
		rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
	}
}
