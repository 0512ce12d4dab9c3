/*
 * Runs the resource shop as a list of six ResourcePanel members, each holding a gold and a crystal
 * ResourceCard, laid out through SetParametersVertical. A press, when IsAllowPress allows it,
 * raycasts at the mouse for a ResourceCard and for any object tagged Button. It presses that card
 * and resets every other card in every panel. Then it either buys with a button bounce or bounces
 * the card. Enabling reloads the list and resets all cards, and the navigation methods close this
 * window before opening another shop.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class ResourceShop : MemberList {
    public static ResourceShop Instance = null;
    public float BottomOffset;
    public Color SelectedColor;
    public Vector3 Top = new Vector3(0.0f, 83, 0.0f);
    public float CardOffset = 44.0f;
    public int VisibleMembers = 7;

    /// <summary>
    /// Used both for Load and for the base OnScroll range.
    /// </summary>
    private int ListSize = 6;

    void Awake() {
        if (Instance == null) {
            Instance = this;
        }
    }

    #region Unity
    void Start() {
        this.SetParametersVertical(this.Top, this.CardOffset, VisibleMembers);
        this.SetBottomOffset(BottomOffset);
        UpdateList();

        UpdateWindow();
    }

    public override void OnPress() {
        if (IsAllowPress()) {
            Debug.Log("Pressed");

            GameObject btn = GetSelectedButton();
            GameObject panel = GetSelectedPanel();
            if (panel != null) {
                panel.GetComponent<ListMember>().Press();
                // Selection is tracked per card, not per panel, so the card's instance ID is what
                // ResetOther spares.
                ResetOther(panel.GetComponent<ResourceCard>().GetInstanceID());

                if (btn != null) {
                    panel.GetComponent<ResourceCard>().PressBuy();
                    btn.GetComponent<ActionButton>().Jump(1.200f, 0.300f);
                } else {
                    panel.GetComponent<ActionButton>().Jump(1.05f, 0.500f);
                }

            }
        }
    }

    #endregion

    #region public methods
    public void ResetOther(int code) {
        foreach (ListMember mem in CardList) {
            // Cards sit two to a panel, so each CardList member must be a ResourcePanel and both
            // of its cards are checked; the cast throws for any other member type.
            ResourcePanel Panel = (ResourcePanel)mem;
            Panel.GoldCard.TryReset(code);
            Panel.CrystalCard.TryReset(code);
        }
    }

    private GameObject GetSelectedButton() {
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        pointer.position = Input.mousePosition;
        List<RaycastResult> result = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointer, result);
        foreach (RaycastResult r in result) {
            if (r.gameObject.tag == "Button") {
                return r.gameObject;
            }
        }
        return null;
    }

    private GameObject GetSelectedPanel() {
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        pointer.position = Input.mousePosition;
        List<RaycastResult> result = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointer, result);
        foreach (RaycastResult r in result) {
            ResourceCard card = r.gameObject.GetComponent<ResourceCard>();
            if (card) {
                return r.gameObject;
            }
        }
        return null;
    }

    public void OnScroll(Vector2 dir) {
        base.OnScroll(dir, ListSize);
    }
    #endregion

    /// <summary>
    /// Unity calls this before Start on first activation, so this first Load precedes
    /// SetParametersVertical and SetBottomOffset; Start loads again afterwards.
    /// </summary>
    private void OnEnable() {
        UpdateList();
        UpdateWindow();

        ResetOther(-1);
    }

    private void UpdateList() {
        this.Load(ListSize);
    }

    private void UpdateWindow() {
    }


    public void ToHeroShop() {
        this.CloseWindow();
        Interface.Instance.OpenHeroShop();
    }

    public void ToPackageShop() {
        this.CloseWindow();
        Interface.Instance.OpenPackageShop();
    }

    public void CloseWindow() {
        Interface.Instance.CloseResourceShop();
    }

}
