using UnityEngine;

public class BattleScienceUpgrade : MonoBehaviour {


	public int SkillID;
	public bool Learned =false;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void SetSkill(int id)
	{
		SkillID = id;
	}

	void OnPress()
	{

	}
}
