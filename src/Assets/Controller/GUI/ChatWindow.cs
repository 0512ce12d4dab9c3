/*
 * Switches the chat window between general and clan views, each with its own list and a pair of
 * active/disabled tab buttons. It refreshes both lists whenever the chat buffer reports an update,
 * and sends entered text to the server channel for the active view.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatWindow : MonoBehaviour 
{
	public Button generalChatButton;
	public Button generalChatDisableButton;
	public Button clanChatButton;
	public Button clanChatDisableButton;
	public ChatList clanList;
	public ChatList generalList;
	public InputField inputText;
	public bool isGeneral = true;


	private string inputMessage = string.Empty;
	
	/// <summary>
	/// Hidden at startup. The subscription still refreshes lists while it is hidden.
	/// </summary>
	private void Start()
	{
		gameObject.SetActive (false);
		ChangeChatButtonVisibility ();
		OnlineBuffer.OnChatUpdate += UpdateLists;
	}

	private void OnDestroy()
	{
		OnlineBuffer.OnChatUpdate -= UpdateLists;
	}

	public void ChangeChatState(bool state)
	{
		isGeneral = state;
		ChangeChatButtonVisibility ();
	}
	
	/// <summary>
	/// In each view, the active button for that channel and the disabled button for the other one
	/// are shown, and only that channel's list is visible.
	/// </summary>
	private void ChangeChatButtonVisibility()
	{
		if (isGeneral) 
		{
			generalChatButton.gameObject.SetActive (true);
			clanChatDisableButton.gameObject.SetActive (true);
			generalList.gameObject.SetActive (true);
			
			generalChatDisableButton.gameObject.SetActive (false);
			clanChatButton.gameObject.SetActive (false);
			clanList.gameObject.SetActive (false);
		} 
		else 
		{
			generalChatDisableButton.gameObject.SetActive (true);
			clanChatButton.gameObject.SetActive (true);
			clanList.gameObject.SetActive (true);
			
			clanChatDisableButton.gameObject.SetActive (false);
			generalChatButton.gameObject.SetActive (false);
			generalList.gameObject.SetActive (false);
		}
		UpdateLists ();
	}

	public void UpdateLists()
	{
		generalList.UpdateMessageCount();
		clanList.UpdateMessageCount();
	}

	public void ChangeLine(string text)
	{}

	/// <summary>
	/// Empty text is not sent, and the input field is cleared only after a send.
	/// </summary>
	public void EnterLine(string text)
	{
		inputMessage = text;
		Debug.Log ("EnterLine "+ inputMessage);
		if (inputMessage != string.Empty) 
		{
			if (isGeneral) 
			{
				ServerController.Instance.GlobalChatSend (inputMessage);
			} 
			else 
			{
				ServerController.Instance.ClanChatSend (inputMessage);
			}
			inputText.text = string.Empty;
		}
	}
}
