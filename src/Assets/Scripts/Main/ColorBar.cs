using UnityEngine;
using UnityEngine.UI;

// A progress bar: the fill of its image shows the progress
public class ColorBar : MonoBehaviour {
	public Image Fill;

	public void SetProgress(float progress) {
		Fill.fillAmount = Mathf.Clamp01(progress);
	}

	public void SetColor(Color color) {
		Fill.color = color;
	}
}
