/*
 * Slides the chat panel in and out along local x with a Go tween, toggled by one button handler.
 * While the panel is open it asks ServerController to refresh chat every 20 seconds, and closing
 * cancels that. The slide-in target x depends on screen aspect. The closed x is recorded at each
 * opening so that closing returns there.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatMover : MonoBehaviour 
{
	private const float DELAY_TIME = 20f;
	private const float AnimTime = 0.5f;

	public Button chatButton;
	public ChatWindow chatWindow;

	private bool isOpen;
	private float oldPostionX;
	private Vector3 MoveToPosition;
	private Vector3 Position5_3 = new Vector3(150.4f, 0, 0);
	private Vector3 Position16_9 = new Vector3(160, 0 ,0);
	private Vector3 Position16_10 = new Vector3(134.7f, 0, 0); 


	public void MoveChatObject()
	{
		if(isOpen)
		{
			PlayAnimation(false);
			isOpen = false;
		}
		else
		{
			PlayAnimation(true);
			chatWindow.UpdateLists();
			isOpen = true;
			SoundController.Instance.PlaySound("ChatSound");
		}

		if (isOpen) 
		{
			// The first refresh comes after 1 second, then every DELAY_TIME (20) seconds.
			InvokeRepeating("UpdateChat", 1f, DELAY_TIME);
		} 
		else 
		{
			CancelInvoke("UpdateChat");
		}
	}

	private void Start()
	{
		float aspect;
		// Example: a wide screen at aspect 1.78 (16:9) takes x 160, a wide screen at 1.67 (5:3)
		// takes 150.4, and any screen that is not wide takes 134.7.
		if (Interface.IsWideScreen (out aspect)) 
		{
			if (aspect > 1.7f) 
			{
				MoveToPosition = Position16_9;
			} 
			else 
			{
				MoveToPosition = Position5_3;
			}
		} 
		else 
		{
			MoveToPosition = Position16_10;
		}
	}

	private void UpdateChat()
	{
		ServerController.Instance.UpdateChat ();
	}

	private void PlayAnimation (bool _isOpen)
	{
		Transform tr = gameObject.transform;
		Vector2 scale = tr.localScale;
		float aspect;
		if (Interface.IsWideScreen (out aspect))
		{
			scale = tr.localScale;
		}
		else
		{
			scale = new Vector3(1f,1f,1f);
		}

		float moveX;
		if (_isOpen) {
			// Records the current x on opening for closing to tween back to; before any opening
			// the field is still 0.
			oldPostionX = tr.localPosition.x;
			moveX = MoveToPosition.x;
		} else {
			moveX = oldPostionX;
		}

		PositionTweenProperty pos = new PositionTweenProperty (new Vector3(moveX, tr.localPosition.y, tr.localPosition.z),false, true);
		GoTweenConfig config = new GoTweenConfig();
		config.addTweenProperty (pos);
		GoTween tween =  new GoTween(tr, AnimTime, config);
		// Opening activates the window before it slides in, while closing deactivates it only in
		// TweenComplete, so it stays visible while sliding out.
		if (!_isOpen) 
		{
			tween.setOnCompleteHandler(new System.Action<AbstractGoTween>(TweenComplete));
		} 
		else 
		{
			chatWindow.gameObject.SetActive (_isOpen);
		}
		Go.addTween(tween);
	}

	private void TweenComplete(AbstractGoTween tween)
	{
		chatWindow.gameObject.SetActive (false);
	}

}
