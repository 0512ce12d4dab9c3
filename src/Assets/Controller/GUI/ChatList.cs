/*
 * A scrolling list of chat cards for either the general or the clan chat, sized from
 * ChatController's list counts. A card press closes the previous card's action panel. It then
 * raycasts at the pointer to see whether one of the named action buttons was hit. If so, it runs
 * that action against lastCard; otherwise it opens the pressed card's panel. Every action reads
 * lastCard, the state these methods share.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;


public class ChatList : ChatMemberList
{
	public bool isGeneral = true;
	/// <summary>
	/// Number of cards the list loads; UpdateMessageCount replaces it with the chosen chat list's
	/// count.
	/// </summary>
	private int messageCount = 5;
	private int visibleMessage = 6;
	private ChatCard lastCard;
	/// <summary>
	/// Layout handed to the base list in Start: first card at the origin, 65 units between cards, 6
	/// visible.
	/// </summary>
	private Vector3 top = new Vector3(0f, 0f, 0f);
	private float off = 65f;
	/// <summary>
	/// Names of scene objects checked under the pointer on each card press; the first match in this
	/// order wins.
	/// </summary>
	private string[] activeButtons = new string[]{"Accept","Profile", "Refuse", "ClanProfile","Invite"};

	private static Dictionary<string, int> rs;

	/// <summary>
	/// Hooks card presses, sets the vertical layout, then loads one card per message of the chosen
	/// chat.
	/// </summary>
	private void Start()
	{
		OnSelect += OnMemberSelect;
		SetParametersVertical (top, off, visibleMessage);
		UpdateMessageCount ();
	}

	public void UpdateMessageCount()
	{
		// isGeneral picks the source list, and the count is re-read on each call, so call this
		// again after either list changes.
		messageCount = isGeneral ? getGeneralChatMessageCount() : getClanChatMessageCount ();
		UpdateList ();
	}

	private int getGeneralChatMessageCount ()
	{
		int count = ChatController.GetInstance ().generalChatList.Count;
		return count;
	}

	private int getClanChatMessageCount ()
	{
		int count = ChatController.GetInstance ().clanChatList.Count;
		return count;
	}

	private void UpdateList()
	{
		Load (messageCount);
	}

	public void OnScroll(Vector2 dir)
	{
		// Closes any open action panel before the base list scrolls using the current count.
		if (lastCard != null) 
		{
			lastCard.CloseAdditionalPanel();
		}
		OnScroll (dir,messageCount);
	}

	public void OnMemberSelect (ListMember member)
	{
		ChatCard card = (ChatCard)member;
		Debug.Log ("card press "+ card.Index);
		// Pressing a different card closes the previous card's panel; pressing the same card
		// leaves it to the checks below.
		if (lastCard != null && lastCard != card) 
		{
			lastCard.CloseAdditionalPanel ();
		}
		// Runs before the button check because, for message types 1 and 2, it points lastCard at
		// this card so the actions target it.
		CheckClickOnRequestPanel (card);

		// The panel opens only when no action button was hit and the message was not sent by the
		// current user.
		if (!CheckClickAdditionalButtons() && card.CurrentMessage.userID != ServerController.UserID) 
		{
			card.OpenAdditionalPanel();
		}
		lastCard = card;
	}

	private void CheckClickOnRequestPanel(ChatCard card)
	{
		ChatMessage mess;
		if (card.isGeneral)
		{
			// card.Index indexes straight into whichever ChatController list matches the card's
			// own isGeneral flag.
			mess =  ChatController.GetInstance().generalChatList[card.Index];
		}
		else
		{
			mess = ChatController.GetInstance().clanChatList[card.Index];
		}
		if(mess.type == 2 || mess.type == 1)
		{
			lastCard = card;
		}
	}

	private bool CheckClickAdditionalButtons()
	{
		int itemCount = activeButtons.Length;
		string buttonName;
		for (int i = 0; i < itemCount; i++) 
		{
			buttonName = activeButtons[i];
			if(isObjectSelected(buttonName))
			{
				ButtonClick (buttonName);
				return true;
			}
		}

		return false;
	}

	private bool isObjectSelected(string itemName)
	{
		// Raycasts every UI object under the mouse position and matches by GameObject name, so any
		// object with one of these names counts as a hit.
		PointerEventData eventData = new PointerEventData (EventSystem.current);
		eventData.position = Input.mousePosition;
		
		List<RaycastResult> raycastResultsList = new List<RaycastResult> ();
		EventSystem.current.RaycastAll (eventData, raycastResultsList);
		
		foreach (RaycastResult x in raycastResultsList) 
		{
			if (x.gameObject.name == itemName)
				return true;
		}
		return false;
	}

	private void ButtonClick(string name)
	{
		switch (name) {
		case "Accept":
			AcceptRequest();
			break;
		case "Profile":
			GetUserProfile();
			break;
		case "Refuse":
			RefuseRequest();
			break;
		case "ClanProfile":
			GetClanProfile();
			break;
		case "Invite":
			InviteRequest();
			break;
		}
	}

	public void GetUserProfile()
	{
		if (lastCard != null) 
		{
			Player.Instance.OpenMemberProfile(lastCard.CurrentMessage.userID);
		}
	}

	public void GetClanProfile()
	{
		// Messages with clanID 0 or less do nothing.
		if (lastCard != null && lastCard.CurrentMessage.clanID > 0) 
		{
			// Subscribes before requesting so the update from the reply is caught; ClanUpdate
			// unsubscribes itself, so each request opens the window once.
			OnlineBuffer.OnClanMembersUpdate += ClanUpdate;
			ServerController.Instance.GetClanMembers (lastCard.CurrentMessage.clanID);
		}
	}

	private void ClanUpdate()
	{
		OnlineBuffer.OnClanMembersUpdate -= ClanUpdate;
		ClanController.Instance.SetVievMode (ClanViewType.Preview);
		Interface.Instance.OpenClanWindow ();
	}

	public void AcceptRequest()
	{
		if (lastCard != null) 
		{
			ChatMessage mess = lastCard.CurrentMessage;
			int id;
			// Only ClanRequest and ClanInvite are handled, and any other message does nothing. The
			// card and the local entry are removed before the server call, without waiting for its
			// result.
			if(mess is ClanRequest)
			{
				id = ((ClanRequest)mess).ID;
				RemoveCard(lastCard.Index);
				ChatController.GetInstance().RemoveRequest(id);
				ServerController.Instance.ClanAcceptRequest(((ClanRequest)mess).ID);
			}
			else if(mess is ClanInvite)
			{
				id = ((ClanInvite)mess).ID;
				RemoveCard(lastCard.Index);
				ChatController.GetInstance().RemoveInvite(id);
				ServerController.Instance.ClanInviteAccept(id);
			}
		}
	}

	public void RefuseRequest()
	{
		if (lastCard != null) 
		{
			ChatMessage mess = lastCard.CurrentMessage;
			int id;
			if(mess is ClanRequest)
			{
				id = ((ClanRequest)mess).ID;
				RemoveCard(lastCard.Index);
				ChatController.GetInstance().RemoveRequest(id);
				ServerController.Instance.ClanDeclineRequest(((ClanRequest)mess).ID);
			}
			else if(mess is ClanInvite)
			{
				id = ((ClanInvite)mess).ID;
				RemoveCard(lastCard.Index);
				ChatController.GetInstance().RemoveInvite(id);
				ServerController.Instance.ClanInviteDecline(((ClanInvite)mess).ID);
			}
		}
	}

	public void InviteRequest()
	{
		if (lastCard != null) 
		{
			ChatMessage mess = lastCard.CurrentMessage;
			// Invites the message's author, naming ClanController's current clan in the invite
			// text.
			ServerController.Instance.SendClanInvite(mess.userID, "Invite to Clan " + ClanController.Instance.CurrentClan.Name);
		}
	}
}
