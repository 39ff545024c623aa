/*
 * A gem that marks itself used when a ball touches it and plays a short shrink-and-restore pulse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GemBase : MonoBehaviour {

	Vector3 startScale;
	bool bUsed;

	public GameObject explosion;

	void Awake() {

		// The resting scale is captured once, so a touch during a running pulse does not compound
		// the shrink.
		startScale = transform.localScale;
	}

	public void BallTouchMe() {
		bUsed = true;
		// An amplitude of 0.1 over 0.1 s shrinks the gem to 90% in 0.05 s, then restores it over
		// the next 0.05 s.
		StartCoroutine(DOPunchScaleCoroutine(0.1f, 0.1f));
	}

	public bool IsUsed() {
		return bUsed;
	}

	public IEnumerator DOPunchScaleCoroutine(float amplitude, float time = 1) {
		Vector3 midScale = startScale * (1 - amplitude);

		float count = 0f;
		float firstDuration = time / 2;
		while (count < firstDuration) {
			count += Time.deltaTime;
			transform.localScale = Vector3.Lerp(startScale, midScale, count / firstDuration);

			yield return null;
		}


		count = 0;
		while (count < firstDuration) {
			count += Time.deltaTime;
			transform.localScale = Vector3.Lerp(midScale, startScale, count / firstDuration);

			yield return null;
		}
		// The last assignment guarantees the gem ends at its resting scale.
		transform.localScale = startScale;
	}
}
