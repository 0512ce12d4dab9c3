/*
 * Shows a horizontal list of island cards whose length comes from
 * BalanceController.TempMaxIslands. The count is re-read and the list reloaded in Start and in
 * OnEnable, and OnEnable also calls ResetAll. Scroll input is passed on along with that count, and
 * a press forwards to the button on the selected "Go" object.
 */
using UnityEngine;

public class IslandList : MemberList {

    #region private variables
    private int VisibleMembers = 3;
    private int IslandCount = 2;
    #endregion


    #region Unity
    public Vector3 Left = new Vector3(0.0f, 83.0f, 0);
    public float CardOffset = 44.0f;
    public float RightOffset = 10.0f;
    public int TempMaxIslands = 19;

    #endregion

    // Use this for initialization
    void Start() {
        IslandCount = BalanceController.TempMaxIslands;

        // Subscribed only in Start, so the handler is added once for the component's lifetime.
        OnSelect += OnMemberSelect;

        this.SetParametersHorizontal(this.Left, this.CardOffset, VisibleMembers);
        SetRightOffset(RightOffset);
        UpdateList();
    }

    #region private methods
    private void UpdateList() {
        this.Load(IslandCount);
    }

    public void OnScroll(Vector2 dir) {
        base.OnScroll(dir, IslandCount);
    }
    #endregion

    #region public methods
    public override void OnPress() {
        if (IsAllowPress()) {
            GameObject go;
            // Pressing does nothing unless IsAllowPress passes and the "Go" object is currently
            // selected.
            if (MainController.Instance.IsObjectSelected("Go", out go)) {
                if (go != null) {
                    go.GetComponent<RaycastButton>().Press();
                }
            }
        }
    }
    #endregion

    private void OnEnable() {
        IslandCount = BalanceController.TempMaxIslands;
        UpdateList();

        ResetAll();
    }

    #region public methods
    public void OnMemberSelect(ListMember member) {
        IslandCard Card = (IslandCard)member;
        // Index is zero-based, so the first card logs "island1".
        Debug.Log("island" + (Card.Index + 1));
    }
    #endregion
}
