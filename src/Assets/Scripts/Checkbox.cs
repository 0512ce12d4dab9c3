/*
 * Toggles a checkbox by showing or hiding its checkmark and swapping its background sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class Checkbox : MonoBehaviour {
	public GameObject Checkmark;
	public Sprite Selected;
	public Sprite Normal;
	public void Check(){
		Checkmark.SetActive( true );
		GetComponent<Image>().sprite = Selected;
	}
	public void Uncheck(){
		Checkmark.SetActive( false );
		GetComponent<Image>().sprite = Normal;
	}
}
