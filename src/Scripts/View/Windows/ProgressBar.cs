/*
 * Sets the fill amount of the Image on the same object, writing only when the value changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour {

	private Image barImage;
	private float oldValue = 0f;
	
	void OnEnable()
	{
		barImage = GetComponent<Image>();
	}
	public void setProgress(float value)
	{
		if (barImage==null)
		{
			barImage = GetComponent<Image>();
		}

		// oldValue starts at 0, so without the zero case a first call with 0 would never be
		// written.
		if (value!=oldValue || value == 0f)
		{
			barImage.fillAmount = value;
			oldValue = value;
		}
	}
}
