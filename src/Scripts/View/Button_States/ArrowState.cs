/*
 * Switches a button between two selected looks, each showing the check mark and one of two arrows,
 * an unselected look with all three hidden, and a disabled look.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArrowState : ButtonState
{
    public GameObject Arrow1;
    public GameObject Arrow2;

    public GameObject CheckMark;

	public ArrowState()
	{
	
	}
	
	public void Select1()
	{
        GetComponent<Image>().sprite = normalSprite;
        CheckMark.SetActive(true);
        Arrow1.SetActive(true);
        Arrow2.SetActive(false);
	}
	public void Select2()
	{
		GetComponent<Image>().sprite = normalSprite;
        CheckMark.SetActive(true);
        Arrow1.SetActive(false);
        Arrow2.SetActive(true);
    }
	public void Unselect()
	{
        CheckMark.SetActive(false);
        Arrow1.SetActive(false);
        Arrow2.SetActive(false);
	}
	public void Deactivate()
	{
        // The markers are cleared before the disabled sprite goes in; only Select1 and Select2 put
        // the normal sprite back.
        Unselect();
		GetComponent<Image>().sprite = disabledSprite;
	}
}
