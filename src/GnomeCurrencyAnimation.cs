/*
 * Floats the object up to a random peak, then drifts it half a unit higher and destroys it; Start
 * fixes the three points, and Update walks each segment in turn.
 */
using UnityEngine;

public class GnomeCurrencyAnimation : MonoBehaviour {

	private Vector3 startPosition, peakPosition, endPosition;
	private float riseProgress, driftProgress;

	// Use this for initialization
	void Start () {
		riseProgress = 0f;
		driftProgress = 0f;
		startPosition = gameObject.transform.position;
		// The peak sits 1.75 to 2.5 units up and within one unit sideways, with z forced to 0.
		peakPosition = new Vector3 (gameObject.transform.position.x + Random.Range (-1f, 1f), gameObject.transform.position.y + Random.Range (0.75f, 1.5f) + 1f, 0f);
		endPosition = new Vector3 (peakPosition.x, peakPosition.y + 0.5f, 0f);
	}
	
	// Update is called once per frame
	void Update () {
		if (riseProgress < 1f) {
			// Dividing by the segment length gives a steady 1.5 units per second, so a 2-unit rise
			// takes about 1.33 seconds.
			riseProgress += Time.deltaTime / Vector3.Distance (peakPosition, startPosition) * 1.5f;
			gameObject.transform.position = Vector3.Lerp (startPosition, peakPosition, riseProgress);
		} else {
			driftProgress += Time.deltaTime / Vector3.Distance (peakPosition, endPosition) * 1.5f;
			gameObject.transform.position = Vector3.Lerp (peakPosition, endPosition, driftProgress);

			if (driftProgress > 1f) {
				Destroy (gameObject);
			}
		}
	}
}
