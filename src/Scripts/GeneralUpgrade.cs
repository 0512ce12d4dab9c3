/*
 * Stores one learnable upgrade with its requirements, price and reward, plus a flag that LearnThis
 * sets.
 */
using UnityEngine;

public class GeneralUpgrade  {
	public bool upgraded;
	public int ID;
	public string Name;
	public string Description;
	public int ReqUpgrade;
	public int ReqLevel;
	public int Price;
	public int BranchID;
	public int RewardType;
	public float RewardValue;
	public EffectType Effect;

	public GeneralUpgrade(int id, int reqid, int reqLevel, int rewardType, float rewardValue, int price, string n, string d)
	{
		ID = id;
		Name = n;
		Description = d;
		ReqUpgrade = reqid;
		Price = price;
		ReqLevel = reqLevel;
		RewardType = rewardType;
		RewardValue = rewardValue;
		// Effect is the integer RewardType cast to EffectType, so reward codes must line up with
		// that enum's values.
		Effect = (EffectType)RewardType;
	}

	public void LearnThis()
	{
		upgraded = true;
	}
}
