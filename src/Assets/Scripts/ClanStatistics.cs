/*
 * Shows the clan top list as a vertically scrolling list of cards built by the MemberList base,
 * with a floating panel of manage buttons next to the selected card. Start hooks OnMemberSelect
 * into the base OnSelect event and subscribes to ClanController.OnTopListUpdate, so each new top
 * list from the server reloads the list while the window is active. Selecting a card stores its
 * ClanInfo in SelectedClan, which Join, Request and ShowClan then act on. Pressing the same card
 * again, scrolling, or clicking outside the tagged areas hides the panel, and the remaining
 * buttons close this window and open the clan, search or editor windows.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanStatistics : MemberList
{
    public Vector3 Top = new Vector3(0, 82, 0);
    public float CardOffset = 44;
    public int VisibleMembers = 7;

    /// <summary>
    /// Tags handed to MainController.isObjectSelected on each mouse press; when it reports no
    /// match, the manage panel is hidden.
    /// </summary>
    private string[] ActiveTags = { "ScrollArea", "AdminButtons" };

    public GameObject ManageButtons;
    public GameObject ClanCreateButton;
    public GameObject ClanSimpleButton;

    // Internals
    private ClanInfo SelectedClan;
    /// <summary>
    /// Together with showButtons this lets a second press on the same card toggle the panel off
    /// instead of reopening it.
    /// </summary>
    private ListMember LastMember;
    private bool showButtons;

    void Start()
    {
        OnSelect += OnMemberSelect;
        SetParametersVertical(Top, CardOffset, VisibleMembers);
        UpdateList();
        UpdateWindow();
        // The static event can fire while this window is closed, which is why OnServerUpdate
        // checks its own state before refreshing.
        ClanController.OnTopListUpdate += OnServerUpdate;
    }

    void OnEnable()
    {
        UpdateList();
        UpdateWindow();
        HideButtons();

        // The create button appears only when the player is not in a clan; otherwise the simple
        // button takes its place.
        if (!ClanController.Joined)
        {
            ClanCreateButton.SetActive(true);
            ClanSimpleButton.SetActive(false);
        }
        else
        {
            ClanCreateButton.SetActive(false);
            ClanSimpleButton.SetActive(true);
        }
    }

    /// <summary>
    /// Refresh after the server sends a new top list.
    /// </summary>
    public void OnServerUpdate()
    {
        // Unity's overloaded null check makes a destroyed but still subscribed component do
        // nothing, and an inactive window skips the refresh because OnEnable reloads it anyway.
        if (this != null && gameObject.activeInHierarchy)
        {
            UpdateList();
            UpdateWindow();
        }
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Each mouse press re-enables card presses in the base list before deciding whether
            // the press landed inside the list or the button panel.
            SetAllowPress(true);
            if (!MainController.Instance.isObjectSelected(ActiveTags))
            {
                HideButtons();
            }
        }
    }

    /// <summary>
    /// Update member list
    /// </summary>
	void UpdateList()
    {
        int count = ClanController.Instance.getStatisticCount();
        // The base list builds its cards from the count ClanController reports for the top list.
        Load(count);
    }


    /// <summary>
    /// Update window values.
    /// </summary>
	void UpdateWindow()
    {
    }

    public void OnMemberSelect(ListMember member)
    {
        Debug.Log("Country Selected");
        // Get Selected Clan
        ClanStatisticsCard card = member as ClanStatisticsCard;
        // SelectedClan is replaced on every press, including a press that ends up hiding the
        // panel.
        SelectedClan = card.CurrentClan;

        // A hidden panel, or a press on a different card, shows the panel; a press on the card it
        // is already shown for hides it.
        if (!showButtons || LastMember != member)
        {
            ShowButtons(member);
        }
        else
        {
            HideButtons();
        }

        LastMember = member;
    }

    public void ShowButtons(ListMember member)
    {
        if (member != null)
        {
            showButtons = true;
            // The panel's world y is first snapped to the card, then its local y is adjusted so it
            // stays inside the list area.
            Vector3 mempos = member.transform.position;
            Vector3 buttonList = ManageButtons.transform.position;
            // Match positions
            buttonList.y = mempos.y;
            ManageButtons.transform.position = buttonList;
            var position = ManageButtons.transform.localPosition;
            float bottom = GetBottomY();
            float shift = GetShift();
            // Near the bottom: with bottom -200, shift 0 and a card at local y -150, the gap is
            // 50, below 100, so the panel moves to -70. Above the top: with Top.y 82 and a card at
            // 150, 82 - 150 = -68 is at most -60, so the panel goes to 132. Otherwise it is raised
            // 20 above the card.
            if (Mathf.Abs(bottom - member.transform.localPosition.y - shift) < 100)
            {
                position.y = bottom + 130;
            }
            else if (Top.y - member.transform.localPosition.y - shift <= -60)
            {
                position.y = Top.y + 50;
            }
            else
            {
                position.y += 20;
            }
            ManageButtons.transform.localPosition = position;
            // The panel's state is set from the selected clan before it is made visible.
            ManageButtons.GetComponent<ClanManageButtons>().SetState(SelectedClan);
            ManageButtons.SetActive(true);
        }
    }

    public void HideButtons()
    {
        showButtons = false;
        ManageButtons.SetActive(false);
    }

    /// <summary>
    /// Scroll memberlist
    /// </summary>
    /// <param name="dir"></param>
    public void OnScroll(Vector2 dir)
    {
        // The scroll is bounded by the top-list count; the panel is hidden because the cards it
        // was aligned to have moved.
        OnScroll(dir, ClanController.Instance.getStatisticCount());
        HideButtons();
    }

    public void Close()
    {
        Interface.Instance.CloseClanStats();
    }

    public void PressClan()
    {
        Interface.Instance.CloseClanStats();
        // The view mode is set before opening so ClanWindow renders the player's own clan when it
        // enables.
        ClanController.Instance.SetVievMode(ClanViewType.MyClan);
        Interface.Instance.OpenClanWindow();
    }

    public void PressSearch()
    {
        Interface.Instance.CloseClanStats();
        Interface.Instance.OpenClanSearch();
    }

    public void Join()
    {
        Debug.Log("Join");
        if (SelectedClan != null)
        {
            string issuecode = string.Empty;
            // On failure, the issue code is used as a text key for the message shown to the
            // player.
            if (ClanController.Instance.CanJoinThisClan(SelectedClan, out issuecode))
            {
                ServerController.Instance.ClanJoin(SelectedClan.ClanID);
            }
            else
            {
                Debug.Log("Can't join this clan. Issue code: " + issuecode);
                Interface.Instance.ShowMessageWindow(MessageType.Information, TextController.Instance.getText(issuecode));
                HideButtons();
            }
        }
    }

    public void CreateClan()
    {
        // Gold is only compared with the price here; the editor opens only when the player can
        // afford it.
        if (Player.Instance.Gold >= BalanceController.ClanCreatePrice)
        {
            Close();
            Interface.Instance.ShowClanEditor();
        }
        else
        {
            Interface.Instance.ShowNeedResource(BalanceController.ClanCreatePrice, ResourceType.Gold);
        }
    }

    public void Request()
    {
        Debug.Log("Send Request");
        if (SelectedClan != null)
        {
            string issuecode = string.Empty;
            if (ClanController.Instance.CanJoinThisClan(SelectedClan, out issuecode))
            {
                // Same join check as Join, but a request is sent to the server instead of joining
                // directly.
                ServerController.Instance.ClanSendRequest(SelectedClan.ClanID);
            }
            else
            {
                Debug.Log("Can't join this clan. Issue code: " + issuecode);
                Interface.Instance.ShowMessageWindow(MessageType.Information, TextController.Instance.getText(issuecode));
                HideButtons();
            }
        }
    }

    public void ShowClan()
    {
        Debug.Log("Show Clan Profile");
        // Members are requested, and the preview clan and preview mode are set, before the clan
        // window opens, so its OnEnable and UpdateWindow read the previewed clan.
        ServerController.Instance.GetClanMembers(SelectedClan.ClanID);
        ClanController.Instance.SetPreviewClan(SelectedClan);
        ClanController.Instance.SetVievMode(ClanViewType.Preview);
        Close();
        Interface.Instance.OpenClanWindow();
    }


}
