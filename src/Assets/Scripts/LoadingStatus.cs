/*
 * Spins the object about Z by -6 degrees each physics step, so the speed follows the fixed
 * timestep.
 */
using UnityEngine;

public class LoadingStatus : MonoBehaviour {

    float RotationSpeed = -6;
	// Use this for initialization
	void Start () {
	
	}

    void FixedUpdate() {
        Rotate();
    }

    private void Rotate() {
        transform.Rotate(0, 0, RotationSpeed);
    }
}
