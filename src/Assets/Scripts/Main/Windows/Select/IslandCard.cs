/*
 * Shows one island as a list card, where the island number is the card's Index plus one.
 * UpdateInfo fills the name, icon and captured-city count, and picks one of three looks: captured,
 * opened or locked. Go switches the player to that island through the server and closes the taxes
 * window, unless the island is already current or unknown.
 */
using UnityEngine;
using UnityEngine.UI;

public class IslandCard : ListMember {

    #region Unity
    public Image Icon;
    public Image SelectRect;
    public Image BluePanel;
    public Text NameLabel;
    public Text ProgressLabel;

    public GameObject CapturedButton;
    #endregion


    // Use this for initialization
    void Start() {
        // Cards start at 95% size on X and Y.
        this.gameObject.transform.localScale = new Vector3(0.95f, 0.95f, 1.0f);
    }

    #region public methods
    public override void SetType(int i) { }

    public void Go() {
        // Index 0 maps to island 1.
        int i = Index + 1;
        Debug.Log("Go:" + i);
        if (i != Player.Instance.GetCurrentIsland()) {
            Island island = Storage.Instance.GetIsland(i);
            if (island != null) {
                ServerController.Instance.SetIsland(i);
                Interface.Instance.CloseTaxesWindow();
            }
        }
    }

    override public void UpdateInfo() {
        int i = Index + 1;
        Island island = Storage.Instance.GetIsland(i);
        if (island != null) {
            string name = TextController.Instance.getText(island.IslandName);
            this.NameLabel.text = name;

            string id = "" + i;
            Sprite icon = Storage.Instance.GetIslandIcon(id);
            if (icon != null) {
                Icon.sprite = icon;
                Icon.SetNativeSize();
            }

            int cities = island.CityList.Count;
            int captured = island.GetCapturedCount();

            // With 2 of 5 cities captured this reads "2/5".
            ProgressLabel.text = "" + captured + "/" + cities;
            ProgressLabel.gameObject.SetActive(true);

            // Captured is checked before opened, so a captured island always gets the captured
            // look; every branch sets all three materials, so a reused card drops its previous
            // look.
            if (island.IsCaptured()) {
                CapturedButton.SetActive(true);
                this.SelectRect.material = null;
                this.SelectRect.gameObject.SetActive(true);
                this.BluePanel.material = null;
                this.Icon.material = null;

            } else if (island.IsOpenedIsland()) {
                CapturedButton.SetActive(false);
                this.SelectRect.material = Interface.Instance.BlueMaterial;
                this.SelectRect.gameObject.SetActive(true);
                this.BluePanel.material = null;
                this.Icon.material = null;

            } else {
                CapturedButton.SetActive(false);
                this.SelectRect.material = null;
                this.SelectRect.gameObject.SetActive(false);
                this.BluePanel.material = Interface.Instance.DisabledMaterial;
                this.Icon.material = Interface.Instance.DisabledMaterial;
            }
        }
    }
    #endregion

}
