/*
 * Shows one reward's caption and icon, sized natively and then scaled by the given vector;
 * SetVisible toggles the card.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardCard : MonoBehaviour
{
	public Text NameLabel;
	public Image Icon;
	
	public void SetInfo(string text, Sprite icon, Vector3 size)
	{
		Icon.sprite = icon;
		Icon.SetNativeSize();
		Icon.transform.localScale = size;
		
		NameLabel.text = text;
	}
	
	public void SetVisible(bool value)
	{
		gameObject.SetActive(value);
	}
}
