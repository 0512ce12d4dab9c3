/*
 * Lists the player's active tasks, sized by the active task count, and reloads on enable and on
 * server task updates while active. Collecting works by polling the mouse each frame: a left click
 * on an object named in button_list hands the selected member, as a TaskCard, to Collect.
 */
using UnityEngine;

public class TaskWindow : MemberList {
    public static TaskWindow Instance = null;

    private Vector3 Top = new Vector3(0.0f, 145, 0.0f);
    private float CardOffset = 94.0f;
    private int VisibleMembers = 4;

    void Awake() {
        if (Instance == null) {
            Instance = this;
        }
    }

    private string[] button_list = new string[] { 
        "CollectButton"
    };

    // Use this for initialization
    void Start() {
        this.OnSelect += OnMemberSelect;

        ServerController.OnTaskUpdate += OnServerUpdate;

        this.SetParametersVertical(this.Top, this.CardOffset, VisibleMembers);
        UpdateList();

        UpdateWindow();
    }

    private void OnServerUpdate() {
        // Updates that arrive while the window is inactive are skipped; OnEnable reloads anyway.
        if (this.gameObject.activeSelf) {
            UpdateList();
            UpdateWindow();
        }
    }

    private void UpdateWindow() {
    }

    /// <summary>
    /// Runs before Start on first activation, so its Load precedes SetParametersVertical; Start
    /// loads again.
    /// </summary>
    private void OnEnable() {
        this.SlideObject.transform.localPosition = Vector3.zero;
        UpdateList();
        UpdateWindow();
        MainStatusPanel.Instance.ShowTaskGlow(false);
    }

    #region public methods

    public void OnMemberSelect(ListMember member) {
    }

    private void Update() {
        if (Input.GetMouseButtonDown(0) && MainController.Instance.isObjectSelected(button_list)) {
            Debug.Log("Press Collect");
            ListMember member = MainController.Instance.GetSelectedMember();
            if (member != null) {
                // The selected member must be a TaskCard; the cast throws otherwise.
                TaskCard card = (TaskCard)member;
                card.Collect();
            }
        }
    }
    #endregion

    #region private methods
    private void UpdateList() {
        int count = BalanceController.Instance.GetActiveTaskCount();
        this.Load(count);
    }

    public void OnScroll(Vector2 dir) {
        base.OnScroll(dir, BalanceController.Instance.GetActiveTaskCount());
    }

    public void Close() {
        Interface.Instance.CloseTaskWindow();
    }
    #endregion

}
