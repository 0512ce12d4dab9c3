/*
 * Shows this object's Image in one of two looks: state 0 shows normalSprite fully transparent,
 * state 1 shows selectedSprite opaque white. Any other value, or a missing Image, changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimatedButton : ButtonState {
	Image thisImage;

	Color TransparentColor = new Color(1,1,1,0);

	// Use this for initialization
	void Start () {
		thisImage = GetComponent<Image>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetState(int state){
		if (thisImage != null) {
			if (state == 0) {
				thisImage.sprite=normalSprite;
				thisImage.color=TransparentColor;
			} 
			else if (state == 1) {
				thisImage.sprite=selectedSprite;
				thisImage.color=Color.white;
			}
		}
	}
}
