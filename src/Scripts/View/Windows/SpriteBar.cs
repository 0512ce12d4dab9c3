/*
 * Shows a whole number as a row of images: the first progress images get the filled sprite, the
 * rest the normal one.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SpriteBar : MonoBehaviour {

	public Sprite NormalImage;
	public Sprite FilledImage;

	public List<Image> ImageList = new List<Image>();
	public int MaxProgress = 5;

	public void SetProgress(int progress)
	{
		// Values over the cap are clamped, e.g. 7 with a cap of 5 fills five; zero or less fills
		// none.
		if (progress > MaxProgress)
		{
			progress = MaxProgress;
		}
		
		int counter = 0;

		foreach(Image i in ImageList)
		{
			if (counter < progress)
			{
				i.sprite = FilledImage;
				i.SetNativeSize();
			}
			else
			{
				i.sprite = NormalImage;
				i.SetNativeSize();
			}
			
			counter++;
		}
	}
}
