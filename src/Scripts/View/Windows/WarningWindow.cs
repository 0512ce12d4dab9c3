/*
 * Base message window that closes through Interface by its Code; by default a held left mouse
 * button closes it, and subclasses turn AutoHide off to stay open.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarningWindow : MonoBehaviour
{
	public int Code;
	public Text MessageLabel;
	public bool AutoHide = true;
	
	// Use this for initialization
	void Start ()
	{
		
	}

	public void SetText(string m)
	{
		// An empty string leaves the previous message in place.
		if (m.Length > 0)
		{
			MessageLabel.text = m;
		}

	}
	// Update is called once per frame
	void Update ()
	{
		if (AutoHide)
		{
			if (Input.GetMouseButton(0))
			{
				Debug.Log("Close Message");
				CloseWindow();
			}
		}

	}
	public void CloseWindow()
	{
		Interface.Instance.CloseMessageWindow(Code);
	}
}
