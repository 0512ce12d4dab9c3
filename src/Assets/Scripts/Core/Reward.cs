/// <summary>
/// Reward amounts, with Prev values kept beside Glory and MagicDust.
/// </summary>
public class Reward
{

	public int Gold = 0;
	public int Crystals = 0;
	public int Reputation = 0;
	public int Glory = 0;
	public int PrevGlory = 0;
	public int Exp = 0;
	public int MagicDust = 0;
	public int PrevMagicDust = 0;
	public Reward()
	{

	}
}
