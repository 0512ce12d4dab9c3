using UnityEngine;
using UnityEngine.UI;

// A glow that runs over a card: its image fades in and out while the runner is enabled
public class GradientRunner : MonoBehaviour {
	public Image Gradient;
	private float Period = 1f;
	private bool Running;

	public void ShowGradient(bool show, float period) {
		Running = show;
		Period = period;
		Gradient.gameObject.SetActive(show);
	}

	void Update() {
		if (Running && Period > 0f) {
			Color c = Gradient.color;
			c.a = Mathf.Abs(Mathf.Sin(Time.time * Mathf.PI / Period));
			Gradient.color = c;
		}
	}
}
