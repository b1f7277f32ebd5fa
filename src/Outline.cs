/*
 * Draws an outline by mirroring mainText's string into several offset TextMesh copies. Awake can
 * place the copies at diagonal offsets, OnEnable copies the text once, and Update copies it again
 * whenever the main text changes.
 */
using UnityEngine;

public class Outline : MonoBehaviour {
	[SerializeField] private TextMesh mainText;
	[SerializeField] private bool useAutoReposition;
	[SerializeField] private float outlineDistance;
	[SerializeField] private TextMesh[] outlineTexts;

	private string oldTextValue;

	void Awake() {
		if (useAutoReposition) {
			for (int i = 0; i < outlineTexts.Length; i++) {
				var pos = outlineTexts[i].transform.localPosition;
				// Indices 0 to 3 give corners (-1,-1), (-1,1), (1,-1) and (1,1); from index 4 on,
				// x keeps growing (index 4 gives x 3).
				var x = (i / 2) * 2 - 1;
				var y = (i % 2) * 2 - 1;
				pos.x = outlineDistance * x;
				pos.y = outlineDistance * y;
				outlineTexts[i].transform.localPosition = pos;
			}
		}
	}

	void OnEnable() {
		oldTextValue = mainText.text;
		for (int i = 0; i < outlineTexts.Length; i++) {
			outlineTexts[i].text = mainText.text;
		}
	}

	void Update() {
		// The copies are written only when the main text has changed since the last frame.
		if (oldTextValue != mainText.text) {
			for (int i = 0; i < outlineTexts.Length; i++) {
				outlineTexts[i].text = mainText.text;
			}
			oldTextValue = mainText.text;
		}
	}
}
