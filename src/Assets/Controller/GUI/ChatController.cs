/*
 * Holds the general and clan chat lists that ChatCard reads from. The lists are filled from server
 * JSON and from clan request and invite objects. Type 1 marks a request and type 2 an invite in
 * the clan list. Chat messages are skipped if an entry with the same user name and send time is
 * already there. Requests and invites are skipped if an entry of the same type with the same ID
 * exists.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class ChatController : MonoBehaviour 
{
	private const int MAX_CLAN_NAME_SIMBOL = 25;

	private static ChatController _instance;
	private List<ChatMessage> _generalChatList = new List<ChatMessage>();
	private List<ChatMessage> _clanChatList = new List<ChatMessage>();

	/// <summary>
	/// Only the first instance becomes the shared one; later instances are not registered.
	/// </summary>
	private void Awake() 
	{
		if (_instance == null) 
		{
			_instance = this;
		}
	}

	public static ChatController GetInstance()
	{
		return _instance;
	}

	#region Public Methods

	public void UpdateClanMessage(JSONNode messages)
	{
		int count = messages.Count;
		Debug.Log ("UpdateClanMessage count " + count);
		ChatMessage mess;
		JSONNode userJson;
		JSONNode Item;
		JSONNode clanJson;
		for (int i = 0; i < count; i++) 
		{
			Item = messages[i];
			userJson = Item["user_model"];
			
			mess = new ChatMessage();

			clanJson = Item["clan_model"];
			// Clan fields are filled only when the entry has a clan model. The user fields read
			// below expect a user model to be present.
			if (clanJson != null)
			{
				mess.ClanName = clanJson["name"];
				mess.clanID = clanJson["id"].AsInt;
				mess.ClanRank = clanJson["role"].AsInt;
			}

			mess.leadgueID = userJson["league_id"].AsInt;
			mess.userName = userJson["name"];
			mess.userID = userJson["id"].AsInt;
			mess.sendTime = Item["timestamp"].AsDouble;
			mess.message = Item["message"];

			if (IsAlreadyInMessage(mess, _clanChatList)) 
			{
				continue;
			}

			Debug.Log("UpdateClanMessage add " + mess.message);

			_clanChatList.Add(mess);
		}
	}

	/// <summary>
	/// The ID comparison only applies to entries of type 1, so an invite with the same ID is not
	/// seen as a duplicate.
	/// </summary>
	public void UpdateClanRequest(List<ClanRequest> list)
	{
		int requestCount = list.Count;
		int messageCount = _clanChatList.Count;
		ChatMessage request;
		bool newRequest = true;
		for (int i = 0; i < requestCount; i++) 
		{
			newRequest = true;
			for (int j = 0; j < messageCount; j++) 
			{
				if (_clanChatList[j].type == 1)
				{ 
					// The cast relies on type 1 entries being added only as ClanRequest objects,
					// as this method does.
					if (((ClanRequest)_clanChatList[j]).ID == list[i].ID) 
					{
						newRequest = false;
						break;
					}
				}
			}
			if (newRequest) 
			{
				request = list[i];
				// Tagging the type lets ChatCard and the removal methods tell requests apart from
				// plain messages.
				request.type = 1;
				_clanChatList.Add(request);
			}
		}
		Debug.Log ("UpdateClanRequest " + _clanChatList.Count);
	}

	public void UpdateClanInvite(List<ClanInvite> list)
	{
		int inviteCount = list.Count;
		int messageCount = _clanChatList.Count;
		ChatMessage invite;
		bool newInvite = true;
		for (int i = 0; i < inviteCount; i++) 
		{
			newInvite = true;
			for (int j = 0; j < messageCount; j++) 
			{
				if (_clanChatList[j].type == 2 )
				{ 
					if (((ClanInvite)_clanChatList[j]).ID == list[i].ID) 
					{
						newInvite = false;
						break;
					}
				}
			}
			if (newInvite) 
			{
				invite = list[i];
				invite.type = 2;
				_clanChatList.Add(invite);
			}
		}
		Debug.Log ("UpdateClanInvite " + _clanChatList.Count);
	}

	public void UpdateGlobalMessage(JSONNode messages)
	{
		int count = messages.Count;
		ChatMessage mess;
		JSONNode userJson;
		JSONNode messageJson;
		JSONNode clanJson;
		JSONNode members;

		for (int i = 0; i < count; i++) 
		{
			messageJson = messages[i];
			userJson = messageJson["user_model"];
			clanJson = messageJson["clan_model"];
			members = clanJson["members"];
			mess = new ChatMessage();

			mess.leadgueID = userJson["league_id"].AsInt;
			mess.userName = userJson["name"];
			mess.userID = userJson["id"].AsInt;

			if (clanJson != null) 
			{ 
				if (clanJson["name"] != null)
				{
					mess.ClanName = clanJson["name"];
					// Names over 25 characters are cut to 25 and given "...", so a 30-character
					// name turns into 28 characters.
					if (mess.ClanName.Length > MAX_CLAN_NAME_SIMBOL)
					{
						mess.ClanName = mess.ClanName.Remove(MAX_CLAN_NAME_SIMBOL) + "...";
					}
				}
				if (clanJson["id"] != null)
				{
					mess.clanID = clanJson["id"].AsInt;
				}
				if (clanJson["role"] != null)
				{
					mess.ClanRank = clanJson["role"].AsInt;
				}
			}

			mess.sendTime = messageJson["timestamp"].AsDouble;
			mess.message = messageJson["message"];

			if(IsAlreadyInMessage(mess, generalChatList))
			{
				continue;
			}

			generalChatList.Add (mess);
		}
	}

	/// <summary>
	/// Removes only the first invite whose ID matches, then stops.
	/// </summary>
	public void RemoveInvite(int ID)
	{
		int count = _clanChatList.Count;
		for (int i = 0; i < count; i++) 
		{
			if (_clanChatList[i].type == 2)
			{ 
				if (((ClanInvite)_clanChatList[i]).ID == ID) 
				{
					_clanChatList.Remove(_clanChatList[i]);
					break;
				}
			}
		}
	}

	public void RemoveRequest(int ID)
	{
		int count = _clanChatList.Count;
		for (int i = 0; i < count; i++) 
		{
			if (_clanChatList[i].type == 1)
			{ 
				if (((ClanRequest)_clanChatList[i]).ID == ID) 
				{
					_clanChatList.Remove(_clanChatList[i]);
					break;
				}
			}
		}
	}
	#endregion

	#region Private Methods

	/// <summary>
	/// Uses user name plus send time as the identity, so two messages from one user with the same
	/// timestamp count as one.
	/// </summary>
	private bool IsAlreadyInMessage(ChatMessage newMessage, List<ChatMessage> list)
	{
		int listCount = list.Count;
		ChatMessage mess;
		for (int i = 0; i < listCount; i++) 
		{
			mess = list[i];
			if (mess.userName == newMessage.userName && mess.sendTime == newMessage.sendTime) 
			{
				return true;
			}
		}
		return false;
	}

	private string GetClanRank(JSONNode node, int userID)
	{
		int count = node.Count;
		string rank = string.Empty;
		for (int i = 0; i < count; i++) 
		{
			if (userID == node["id"].AsInt)
			{
				rank = ClanController.Instance.getClanRankName(node["rank"].AsInt);
				break;
			}
		}
		return rank;
	}

	#endregion

	#region Accessors

	public List<ChatMessage> generalChatList
	{
		get
		{
			return _generalChatList;
		}
	}

	public List<ChatMessage> clanChatList
	{
		get
		{
			return _clanChatList;
		}
	}
	#endregion
}
