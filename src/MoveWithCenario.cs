using UnityEngine;

public class MoveWithCenario : BaseMono {

	// Update is called once per frame
	void Update () {
        // Moves a fixed SPEED per frame, so distance covered depends on the frame rate.
        T.position -= Vector3.right * Controller.SPEED;
	}
}
