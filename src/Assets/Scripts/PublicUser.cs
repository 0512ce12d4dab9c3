/*
 * Holds one player's public profile: a display name that is never empty, plus integer stats.
 */
using UnityEngine;

public class PublicUser
{
	/// <summary>
	/// Name of User
	/// </summary>
	private string user_name = "Player";
	public string UserName
	{
		get { return this.user_name;  }
		set {
			// Null or empty input falls back to "Player"; whitespace-only names are kept.
			if(value != null && value.Length > 0)
				this.user_name = value;
			else
				this.user_name = "Player";
		}
	}
	
	public int FactionID;
	public int Expirience;
	public int Level;
	public int Glory;
	public int LeagueID;
	public int UserID;
}
