/*
 * Holds five sprite references for a button's states; no logic.
 */
using UnityEngine;

public class ButtonState : MonoBehaviour {
	public Sprite normalSprite;
	public Sprite normalAlternative;
	public Sprite normalAlternative2;
	public Sprite selectedSprite;
	public Sprite disabledSprite;
} 
