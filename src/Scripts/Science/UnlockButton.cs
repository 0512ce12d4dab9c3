/*
 * Component with no behaviour beyond an empty constructor.
 */
using UnityEngine;

public class UnlockButton : MonoBehaviour {

	public UnlockButton () {

	}
}
