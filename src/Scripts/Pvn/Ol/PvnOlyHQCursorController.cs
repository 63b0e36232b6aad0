/*
 * Animates a line renderer's colors: a coroutine picks a random color from colorTable at each
 * interval, and every frame the start color eases toward it while the end color trails the start,
 * both with a pulsing alpha.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PvnOlyHQCursorController : MonoBehaviour {
	[SerializeField]
	private LineRenderer lineRenderer;

	[SerializeField]
	private Color[] colorTable;

	[SerializeField]
	private float changeIntervalSec = 2.0f;

	[SerializeField]
	private float blinkRatio = 1f;

	private Color startColor = Color.white;
	private Color endColor = Color.white;
	private Color targetColor = Color.blue;
	private float alpha = 0.0f;

	private void Start() {
		StartCoroutine(ChangeTargetColor());
	}

	private void Update() {
		// Alpha swings between 0 and 1 with a period of 2π divided by blinkRatio; a ratio of 0 or
		// less fixes it at 1.
		alpha =  0.5f + (blinkRatio > 0f ? (Mathf.Sin(Time.time*blinkRatio) * 0.5f) : 0.5f);
		startColor = Color.Lerp(startColor, targetColor, Time.deltaTime);
		endColor = Color.Lerp(endColor, startColor, Time.deltaTime * 0.5f);

		startColor.a = alpha;
		endColor.a = alpha;
		
		if(lineRenderer != null) {
			lineRenderer.SetColors(startColor, endColor);
		}
	}

	private IEnumerator ChangeTargetColor() {
		while(true) {
			// colorTable needs at least one entry for this index.
			targetColor = colorTable[UnityEngine.Random.Range(0, colorTable.Length)];
			yield return new WaitForSeconds(changeIntervalSec);
		}
	}
}
