/*
 * Forwards a press to the HeroCard found on this object or a parent in Start, returning false when
 * none was found.
 */
using UnityEngine;
using Assets.Scripts.UI.Windows;

public class PressPanel : MonoBehaviour {
	HeroCard Card;
	// Use this for initialization
	void Start () {
		Card=GetComponentInParent<HeroCard>();
	}
	
	public bool Press () {
		Debug.Log("My Press Panel");
		if (Card != null) {
	
			return Card.Press();
		}
		return false;
	}
}
