/*
 * Data record for one chat entry: author, clan, text and send time.
 */
using UnityEngine;

public class ChatMessage 
{
	public int type;
	public int leadgueID = 1;
	public int userID;
	public int clanID;
	public int ClanRank;
	public string ClanName;
	public string userName;
	public string message;
	public double sendTime;

	public ChatMessage()
	{
	}
}
