/*
 * Writes reward numbers into a fixed set of labels; the overloads differ in which label each value
 * lands in, so the overload chosen decides the layout for that kind of reward.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardPanel : MonoBehaviour
{

	public Text Reward1;
	public Text Reward2;
	public Text Reward3;

	public Text ExpReward;
	public Text Drop;

	// Use this for initialization
	void Start ()
	{

	}

	// Update is called once per frame
	void Update ()
	{

	}

	public void SetReward(int r1, int r2, int r3)
	{
		Reward1.text = r1.ToString();
		Reward2.text = r2.ToString();
		Reward3.text = r3.ToString();

	}

	public void SetReward(int gold, int rep, int exp, int dust)
	{
		Reward1.text = gold.ToString();
		Reward2.text = rep.ToString();
		ExpReward.text = exp.ToString();
		Reward3.text = dust.ToString();

	}

	/// <summary>
	/// Here the second label shows crystals and the third shows glory, whereas the four-value
	/// SetReward puts reputation second and dust third.
	/// </summary>
	public void SetRewardPVP(int gold, int glory, int exp, int crystals)
	{
		Reward1.text = gold.ToString();
		Reward2.text = crystals.ToString();
		ExpReward.text = exp.ToString();
		Reward3.text = glory.ToString();
		
	}
	
	public void SetReward(int gold, int crystals)
	{
		Reward1.text = gold.ToString();
		Reward2.text = crystals.ToString();
	}
	
	public void SetReward(int gold)
	{
		Reward1.text = gold.ToString();
	}

	public void SetDrop(int drop)
	{
		Drop.text = drop.ToString();
	}
}
