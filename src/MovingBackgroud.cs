/*
 * Scrolls a row of background parts left at a pace tied to the game speed, and moves the leftmost
 * part to the back of the row when the second part reaches the first slot.
 */
using UnityEngine;

public class MovingBackgroud : BaseMono {
	public Transform[] Parts;
	Vector3[] initPos;
	// Use this for initialization
	void Start() {
		initPos = new Vector3[Parts.Length];
		for(int i = 0; i < Parts.Length; i++){
			initPos[i] = Parts[i].transform.position;
		}
	}
	
	void FixedUpdate () {
		// With SPEED at twice INITIAL_SPEED, each part moves 0.02 units per physics step.
		var step = Controller.SPEED / Controller.INITIAL_SPEED;
		step *= 0.01f;
	
		for(int i = 0; i < Parts.Length; i++){
			Parts[i].position += Vector3.right * -step;
		}

		if(Parts[1].transform.position.x < initPos[0].x){
			var partA = Parts[0];
			for(int i = 0; i < Parts.Length - 1; i++){
				Parts[i] = Parts[i + 1];
			}
			Parts[Parts.Length - 1] = partA;

			// initPos holds slot positions, not per-part ones, so the moved part lands where the
			// last slot started.
			Parts[Parts.Length - 1].position = initPos[Parts.Length - 1];
		}

	}
}
