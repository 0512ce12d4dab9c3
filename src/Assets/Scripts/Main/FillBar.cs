/*
 * Drives the _Fill and _Opacity shader properties and the tint of this object's sprite, going
 * through the renderer's own material instance.
 */
using UnityEngine;

public class FillBar:MonoBehaviour{
    SpriteRenderer thisRenderer;
    Color thisColor = Color.white;

	void Start () {
        thisRenderer = this.GetComponent<SpriteRenderer>();
	}
    /// <summary>
    /// Clamps value to the 0..1 range, so 1.4 becomes 1 and -0.2 becomes 0. Calls made before Start
    /// has cached the renderer are silently ignored.
    /// </summary>
    public void SetFill(float value) {
        if (this.thisRenderer != null) {
            if (value < 0) {
                value = 0;
            } else if (value > 1) {
                value = 1;
            }

            this.thisRenderer.material.SetFloat("_Fill", value);
        }
    }
    /// <summary>
    /// Unlike SetFill, this fetches the renderer itself when it is not yet cached, so it works
    /// right after instantiation.
    /// </summary>
    public void SetOpacity(float value) {
        if (this.thisRenderer != null) {
            this.thisRenderer.material.SetFloat("_Opacity", value);
        } else {
            this.thisRenderer = this.GetComponent<SpriteRenderer>();
            this.thisRenderer.material.SetFloat("_Opacity", value);
        }
    }

    public void SetColor(Color c) {
        // The colour is stored as well as applied to the renderer.
        this.thisColor = c;
        if (this.thisRenderer == null) {
            this.thisRenderer = this.GetComponent<SpriteRenderer>();
        }
        this.thisRenderer.color = c;
    }
}
