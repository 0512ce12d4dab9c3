/*
 * Confirmation window for using an item, showing the message, the stat's name and icon, and the
 * bonus; it ignores clicks because AutoHide is off.
 */
using UnityEngine;
using UnityEngine.UI;

public class UseConfirm : WarningWindow
{
	public Text Message;
	public Text EffectLabel;
	public Text StatName;
	public Image StatIcon;

	// Use this for initialization
	void Start ()
	{
		AutoHide = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	public void SetInfo(string n, int statID, float bonus)
	{
		Message.text = n;
		// The bonus is truncated, so 2.9 shows "+2".
		int value = (int)bonus;
		BasicStat stat = BalanceController.Instance.GetStat(statID);
		
		string statName  = TextController.Instance.getText(stat.Name);
		StatName.text = statName;
		
		EffectLabel.text = "+"+value;
		
		Sprite sprite = Storage.Instance.GetStatIcon(statID);

		StatIcon.sprite = sprite;
		StatIcon.SetNativeSize();
	}
}
