using UnityEngine;

public class TestControll : MonoBehaviour {

	private int state = 0;
	public GameObject Panel1;
	public GameObject Panel2;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void ChangePanel()
	{
		if (state == 0)
		{
			state = 1;
			Panel1.SetActive(false);
			Panel2.SetActive(true);
		}
		else
		{
			state = 0;
			Panel1.SetActive(true);
			Panel2.SetActive(false);	
		}
	}
}
