/*
 * Each time the window is enabled, it shows the text keyed "Tutorial" + Code + ".Description", so
 * Code 2 reads "Tutorial2.Description". Only Code 1 replaces "<x>" with the player's name.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialWindow:MonoBehaviour {
    public int Code;
    public Text MessageText;

    void OnEnable() {
        if (MessageText != null) {
            string code = "Tutorial" + Code + ".Description";
            string text = TextController.Instance.getText(code);
            if (Code == 1) {
                text = text.Replace("<x>", Player.Instance.Name);
            }
            MessageText.text = text;
        }
    }
}
