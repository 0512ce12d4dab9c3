using UnityEngine;
using UnityEngine.UI;

// A glow that runs over a card: the image of its object fades in and out while the runner is shown
public class GradientRunner : MonoBehaviour {
	private float Period = 1f;
	private bool Running;

	public void ShowGradient(bool show, float period) {
		Running = show;
		Period = period;
	}

	void Update() {
		if (Running && Period > 0f) {
			Image image = GetComponent<Image>();
			Color c = image.color;
			c.a = Mathf.Abs(Mathf.Sin(Time.time * Mathf.PI / Period));
			image.color = c;
		}
	}
}
