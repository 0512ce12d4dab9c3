/*
 * Renders one chat entry, either a general or a clan entry, taking the message at this card's
 * Index from ChatController's matching list. UpdateInfo fills the texts and league icon, switches
 * to the alternate sprite for messages the local user sent, and then resizes the card to fit the
 * message text. Request (type 1) and invite (type 2) entries always open an additional panel
 * pinned to the card's bottom area. Plain messages toggle that panel when it is opened.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChatCard : ListMember 
{
	public bool isGeneral = false;
	public ChatAdditionalPanel additionalPanel;
	public Image leagueIcon;
	public Text clanPosition;
	public Text message;
	public Text time;
	public Text userName;
	public GameObject bottom;

	private Transform originalTransform;
	private Vector2 originalSize;
	private RectTransform rect;
	private RectTransform AdditionalPanelTransform;
	private ChatMessage currentMessage;

	/// <summary>
	/// Stores the layout size from the prefab, so ScaleSize always grows from the original height
	/// and not from a size it set earlier.
	/// </summary>
	private void Awake()
	{
		rect = gameObject.GetComponent<RectTransform> ();
		AdditionalPanelTransform = additionalPanel.GetComponent<RectTransform> ();
		originalSize = new Vector2 (rect.GetWidth (), rect.GetHeight ());
		originalTransform = additionalPanel.transform;
	}

	/// <summary>
	/// Puts the alternate sprite back whenever the card is enabled. ChangeColor switches to the
	/// normal sprite only for the user's own messages.
	/// </summary>
	void OnEnable()
	{
		ButtonState state = GetComponent<ButtonState> ();
		Image image = gameObject.GetComponent<Image> ();
		image.sprite = state.normalAlternative;
	}

	private void ChangeColor()
	{
		ButtonState state = GetComponent<ButtonState> ();
		Image image = gameObject.GetComponent<Image> ();
		image.sprite = state.normalSprite;
	}

	public override void SetType(int i)
	{}
	
	public override void MakeSelected()
	{}
	
	public override void MakeReset()
	{}
	
	/// <summary>
	/// If the chosen list is empty, currentMessage keeps its previous value and the rest of the
	/// method runs on that. In clan chat, invite entries show the clan name in place of a user
	/// name.
	/// </summary>
	public override void UpdateInfo()
	{
		if (ChatController.GetInstance () == null) 
		{
			return;
		}
		if (isGeneral) 
		{
			var chatList = ChatController.GetInstance ().generalChatList;
			if (chatList != null && chatList.Count > 0) 
			{
				currentMessage = chatList [Index];
				message.text = currentMessage.message;
				time.text = TimeUtil.FromTimeStampToDateTime (currentMessage.sendTime).ToString ("HH:mm");
				clanPosition.text = currentMessage.ClanName; 
				userName.text =currentMessage.userName;
			}
		} 
		else 
		{
			var chatList = ChatController.GetInstance ().clanChatList;
			if (chatList != null && chatList.Count > 0) 
			{
				currentMessage = chatList [Index];
				message.text = currentMessage.message;
				userName.text = currentMessage.userName;
				if (IsInviteMessage())
				{
					userName.text = currentMessage.ClanName;
				}
				clanPosition.text = ClanController.Instance.getClanRankName (currentMessage.ClanRank);

				time.text = TimeUtil.FromTimeStampToDateTime (currentMessage.sendTime).ToString ("HH:mm");
			}
		}
		if (currentMessage == null) 
		{
			return;
		}
		leagueIcon.sprite = Storage.Instance.GetLeagueIcon (currentMessage.leadgueID);

		if (!IsInviteMessage() && currentMessage.userID == ServerController.UserID)
		{
			ChangeColor ();
		}
		ScaleSize ();
	}

	/// <summary>
	/// Height grows by however much the message's preferred height exceeds 25. With a preferred
	/// height of 60 and an original height of 80, the card becomes 115. Requests and invites also
	/// add the height of the bottom area.
	/// </summary>
	private void ScaleSize()
	{
		if (rect != null) 
		{
			float extraHeight = message.preferredHeight - 25f;
			if (IsRequestMessage() || IsInviteMessage())
			{
				extraHeight += bottom.GetComponent<RectTransform> ().GetHeight ();
				OpenAdditionalPanel ();
			}
			rect.sizeDelta = new Vector2 (originalSize.x, originalSize.y + extraHeight);
			AdditionalPanelTransform.sizeDelta = rect.sizeDelta;
		}
	}

	public void CloseAdditionalPanel()
	{
		if (!IsRequestMessage() && !IsInviteMessage())
		{
			additionalPanel.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// For types other than 0, 1 and 2, only the panel's visibility changes. In a type 0 message,
	/// the owning user being in a clan selects the fuller message panel; the argument tells whether
	/// the sender has a clan. A clan rank above 1 gets the request-handling panel.
	/// </summary>
	public void OpenAdditionalPanel()
	{
		if (IsRequestMessage() || IsInviteMessage())
		{
			MovePanelToBottom ();
			additionalPanel.gameObject.SetActive (true);
		}
		else
		{
			additionalPanel.gameObject.SetActive (!additionalPanel.gameObject.activeSelf);
		}

		switch (currentMessage.type) 
		{
		case 0:
			if (ClanController.Instance.CurrentClan != null && ClanController.Instance.CurrentClan.ClanID > 0)
			{
				additionalPanel.SwitchViewToMessagePanel (currentMessage.clanID > 0);
			}
			else
			{
				additionalPanel.SwitchViewToMessagePanelSimple (currentMessage.clanID > 0);
			}
			break;
		case 1:
			if (ClanController.CurrentRank > 1)
			{
				additionalPanel.SwitchViewToRequestPanel ();
			}
			else
			{
				additionalPanel.SwitchViewToRequestMemberPanel ();
			}
			break;
		case 2:
			additionalPanel.SwitchViewToInvitePanel ();
			break;
		}
	}

	/// <summary>
	/// Sets the panel's world y to the bottom area's, then moves the time text up to the user
	/// name's local y.
	/// </summary>
	private void MovePanelToBottom()
	{
		Vector3 pos = new Vector3 (additionalPanel.transform.position.x, bottom.transform.position.y);
		additionalPanel.transform.position = pos;

		pos.x = time.transform.localPosition.x;
		pos.y = userName.transform.localPosition.y;
		time.transform.localPosition = pos;
	}

	private int GetLeagueID(int ID)
	{
		return (ID - 1) / 3 + 1;
	}

	private bool IsRequestMessage()
	{
		return currentMessage.type == 1;
	}

	private bool IsInviteMessage()
	{
		return currentMessage.type == 2;
	}

	public ChatMessage CurrentMessage
	{
		get
		{
			return currentMessage;
		}
	}
}
