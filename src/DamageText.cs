/*
 * Shows a TextMesh label at a ground position for a set time, then hands itself back through a
 * callback. ShowText sets the text, position and color and, optionally, a font size; a coroutine
 * then waits, restores the font size and invokes the callback. Awake must cache the TextMesh
 * before any ShowText call.
 */
using System;

using UnityEngine;
using System.Collections;



public class DamageText : MonoBehaviour {
	private TextMesh textMesh;
	private Transform myTransform;
	private float duration = -1;
	private int originalFontSize = -1;

	void Awake() {
		textMesh = GetComponent<TextMesh>();
		myTransform = transform;
	}

	public void SetText(string text) {
		textMesh.text = text;
	}

	public void SetPosition(Vector3 position) {
		myTransform.position = position;
		// Every label faces the same fixed direction, whatever its position.
		myTransform.forward = new Vector3(0.5f, -0.7f, 0.5f);

		UpdateSorting();
	}

	void UpdateSorting() {
		// Shifts the text along the camera's forward axis by an amount derived from x + z; e.g. x
		// 10, z 20 gives depth 90, so it moves 90 units against the camera's forward vector.
		int depth = 120 - (int)(myTransform.position.x + myTransform.position.z);
		myTransform.position -= CameraManager.Instance.forward * depth;
	}

	public void SetColor(Color color) {
		textMesh.color = color;
	}

	public void ShowText(float damage, Vector3 positionOnGround, Color color, Action<DamageText> callback) {
		// One decimal place, so 12.34 shows as "12.3"; duration -1 selects the one-second default.
		ShowText(damage.ToString("0.0"), positionOnGround, color, -1, callback);
	}

	public void ShowText(string text, Vector3 positionOnGround, Color color, float duration, Action<DamageText> callback) {
		this.duration = duration;
		SetText(text);
		SetPosition(positionOnGround);
		SetColor(color);

		StartCoroutine(EShowingText(callback));
	}

	public void ShowText(string text, Vector3 positionOnGround, Color color, float duration, int fontSize, Action<DamageText> callback) {
		// Only this overload stores the previous size for the coroutine to restore.
		originalFontSize = textMesh.fontSize;
		textMesh.fontSize = fontSize;

		ShowText(text, positionOnGround, color, duration, callback);
	}

	IEnumerator EShowingText(Action<DamageText> callback) {
		// A duration of zero or less waits one second.
		yield return new WaitForSeconds(duration > 0 ? duration : 1f);
		duration = -1;

		if (originalFontSize > 0)
			textMesh.fontSize = originalFontSize;

		callback(this);
	}
}
