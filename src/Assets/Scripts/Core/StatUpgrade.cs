/// <summary>
/// A purchasable bonus to one stat, with a prerequisite upgrade ID, a required level, a price and
/// an Upgraded flag.
/// </summary>
public class StatUpgrade
{
	public int ID = 0;
	public int StatID = 0;
	public float BonusValue = 0;
	public int ReqID = 0;
	public int Price = 0;
	public int NeedLevel = 0;

	public bool Upgraded = false;
	public StatUpgrade(int id, int stat_id, float bonus, int req_id, int req_lvl, int price)
	{
		ID = id;
		StatID = stat_id;
		BonusValue = bonus;
		ReqID = req_id;
		Price = price;
		NeedLevel = req_lvl;
	}
}
