/*
 * Runs the package shop as a list of four PackageCard members laid out through
 * SetParametersHorizontal. Each press passes IsAllowPress, then UI raycasts at the mouse find the
 * card under it and any object tagged Button. The card is pressed and the other cards are reset.
 * Then either the card's buy action fires with a button bounce, or the card itself bounces.
 * Enabling the window reloads the list and resets every card, and the navigation methods close
 * this window before opening another shop through Interface.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class PackageShop : MemberList {
    public static PackageShop Instance = null;
    public float RightOffset;
    public Vector3 Top = new Vector3(0.0f, 83.0f, 0);
    public float CardOffset = 44.0f;
    public int VisibleMembers = 3;

    /// <summary>
    /// Passed both to Load and to the base OnScroll, so the loaded count and the scroll range stay
    /// equal.
    /// </summary>
    private int ListSize = 4;

    void Awake() {
        if (Instance == null) {
            Instance = this;
        }
    }

    #region Unity
    void Start() {

        this.SetParametersHorizontal(this.Top, this.CardOffset, VisibleMembers);
        this.SetRightOffset(RightOffset);
        UpdateList();

        UpdateWindow();
    }

    public void OnScroll(Vector2 dir) {
        base.OnScroll(dir, ListSize);
    }

    /// <summary>
    /// On first activation Unity calls this before Start, so this Load runs before
    /// SetParametersHorizontal; Start then loads again. Passing -1 resets every card whose instance
    /// ID is not -1.
    /// </summary>
    private void OnEnable() {
        UpdateList();
        UpdateWindow();

        ResetOther(-1);
    }
    #endregion

    public void OnPress() {
        if (IsAllowPress()) {
            Debug.Log("Pressed on Package");

            GameObject btn = GetSelectedButton();
            GameObject panel = GetSelectedPanel();
            if (panel != null) {
                panel.GetComponent<ListMember>().Press();
                // Uses the card's instance ID so that TryReset spares only the card just pressed.
                ResetOther(panel.GetComponent<PackageCard>().GetInstanceID());
                Debug.Log(panel.name);
                // If any raycast hit is tagged Button, the press buys from the card; otherwise
                // only the card bounces, with a smaller scale and a longer time than the button's.
                if (btn != null) {
                    panel.GetComponent<PackageCard>().PressBuy();
                    btn.GetComponent<ActionButton>().Jump(1.1f, 0.300f);

                    Debug.Log("Pressed on Button");
                } else {
                    panel.GetComponent<ActionButton>().Jump(1.05f, 0.500f);
                }

            }
        }
    }

    #region public methods
    public void ResetOther(int code) {
        foreach (ListMember mem in CardList) {
            // Every CardList member must be a PackageCard; the cast throws otherwise.
            PackageCard Card = (PackageCard)mem;
            Card.TryReset(code);
        }
    }

    #endregion

    #region private methods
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
    public void ToHeroShop() {
        this.CloseWindow();
        Interface.Instance.OpenHeroShop();
    }


    public void ToResourceShop() {
        this.CloseWindow();
        Interface.Instance.OpenResourceShop();
    }

    private GameObject GetSelectedPanel() {
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        pointer.position = Input.mousePosition;
        List<RaycastResult> result = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointer, result);
        foreach (RaycastResult r in result) {
            PackageCard card = r.gameObject.GetComponent<PackageCard>();
            if (card) {
                return r.gameObject;
            }
        }
        return null;

    }

    private void UpdateList() {
        this.Load(ListSize);
    }

    private void UpdateWindow() {
    }



    public void CloseWindow() {
        Interface.Instance.ClosePackageShop();
    }
    #endregion

}
