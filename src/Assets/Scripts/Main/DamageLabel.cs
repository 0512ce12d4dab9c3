/*
 * Shows a floating text label on either a 3D TextMesh or a UI Text. The text and colour set before
 * Start are applied when Start runs. When dynamic, the label rises 30 units, takes a slow fade
 * toward half alpha, and deactivates after the rise time. Crit labels rise for 0.6 s instead of
 * 0.4 s.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageLabel:MonoBehaviour {
    public bool dynamic = true;
    public bool Text3d = false;
    string InfoText;
    public MsgType currentType;

	void Start () {
        // A 3D label is drawn on the "UITop" sorting layer.
        if (Text3d) {
            this.GetComponent<TextMesh>().text = InfoText;
            this.GetComponent<MeshRenderer>().sortingLayerName = "UITop";
        } else {
            this.GetComponent<Text>().text = InfoText;
        }

        if (dynamic) {
            Vector3 newPos = this.transform.localPosition;
            newPos.y += 30;
            float t = 0.4f;
            if (currentType == MsgType.Crit) {
                t = 0.6f;
            }
            this.transform.localPositionTo(t, newPos);
            Color c = Text3d ? this.GetComponent<TextMesh>().color : this.GetComponent<Text>().color;
            c.a = 0.5f; 
            GoTweenConfig config = new GoTweenConfig().colorProp("color", c );
            // The three-second fade outlasts the rise, so Disable hides the label before the fade
            // finishes.
            GoTween tween = Go.to(Text3d ? (object)this.GetComponent<TextMesh>() : this.GetComponent<Text>(), 3, config);
            Invoke("Disable", t);
        }
	}
	
	void Update () {
	
	}

    public void SetColor(Color c) {
        if (Text3d) {
            this.GetComponent<TextMesh>().color = c;
        } else {
            this.GetComponent<Text>().color = c;
        }
    }

    public void Disable() {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only stores the text; Start applies it, so SetText must be called before the label's first
    /// frame.
    /// </summary>
    public void SetText(string s) {
        InfoText = s;
    }
}
