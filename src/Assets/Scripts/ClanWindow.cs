/*
 * Shows one clan's header and member list, either the player's own clan or a previewed clan,
 * chosen by ClanController.ViewMode. Member cards come from the MemberList base using
 * ClanController's member count. ClanController.OnMembersUpdate triggers a refresh, and
 * FixedUpdate asks the server for the shown clan's members about every 20 seconds. Selecting a
 * member sets ClanAdminButtons to Admin or Simple mode and positions it by the card; Kick, Demote
 * and Promote re-read the member through ClanController and check permission before calling
 * ServerController. Close resets ViewMode to MyClan so the next opening shows the player's own
 * clan.
 */
using UnityEngine;
using UnityEngine.UI;
using static Enums;

public class ClanWindow : MemberList
{
    public Text ClanName;
    public Text TotalPoints;
    public Text MembersLabel;
    public Text TypeLabel;
    public Text TrophiesLabel;
    public Text ClanLabel;
    public Text ThisClanLevel;
    public InputField Description;

    public GameObject AdminButtons;
    public GameObject EditButton;
    public GameObject LeaveButton;
    public GameObject JoinButton;
    public GameObject CreateButton;

    private Vector3 Top = new Vector3(0, 83, 0);
    private float CardOffset = 44;
    private int VisibleMembers = 7;

    /// <summary>
    /// Tags handed to MainController.isObjectSelected; a mouse press that matches none of them
    /// hides the admin panel.
    /// </summary>
    private string[] ActiveTags = { "ScrollArea", "AdminButtons" };

    // Internals
    private bool showButtons;
    /// <summary>
    /// Save copies the description to ClanController only while this is true; OnEnable resets it to
    /// false each time the window opens.
    /// </summary>
    private bool edited;
    private ListMember LastMember;
    private ClanMember selectedMember;

    /// <summary>
    /// Uses the unscaled real-time clock, so polling continues even if Time.timeScale is zero;
    /// starting at 0 means the first poll happens once 20 seconds have passed since startup.
    /// </summary>
    private float LastUpdateTime;

    void Start()
    {
        OnSelect += OnMemberSelect;
        SetParametersVertical(Top, CardOffset, VisibleMembers);
        UpdateList();
        UpdateWindow();
        ClanController.OnMembersUpdate += OnServerUpdate;
    }

    void FixedUpdate()
    {
        // Currently every 20 sec
        if (Time.realtimeSinceStartup - LastUpdateTime > 20f)
        {
            // The timestamp is stored before the request, so at most one poll is made per
            // interval: with a last poll at 100 s, the next one happens at the first FixedUpdate
            // after 120 s.
            LastUpdateTime = Time.realtimeSinceStartup;
            if (ClanController.Instance.ViewMode == ClanViewType.MyClan)
            {
                // A ClanID of zero or less is treated throughout as having no clan, so nothing is
                // requested.
                if (ClanController.Instance.ClanID > 0)
                {
                    ServerController.Instance.GetClanMembers(ClanController.Instance.ClanID);
                }
            }
            else
            {
                // In preview mode the previewed clan is polled instead, if one is set with a
                // positive ID.
                if (ClanController.Instance.PreviewClan != null &&
                    ClanController.Instance.PreviewClan.ClanID > 0)
                {
                    ServerController.Instance.GetClanMembers(ClanController.Instance.PreviewClan.ClanID);
                }
            }
        }
    }

    /// <summary>
    /// Refresh after the server sends new member data.
    /// </summary>
    void OnServerUpdate()
    {
        // The header is refreshed before the list; a destroyed or inactive window skips the update
        // and OnEnable reloads it later.
        if (this != null && gameObject.activeInHierarchy)
        {
            UpdateWindow();
            UpdateList();
        }
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Each mouse press re-enables card presses in the base list before checking where the
            // press landed.
            SetAllowPress(true);
            if (!MainController.Instance.isObjectSelected(ActiveTags))
            {
                HideButtons();
            }
        }
    }

    public void OnScroll(Vector2 dir)
    {
        // The scroll is bounded by the member count; the panel is hidden because the cards have
        // moved.
        OnScroll(dir, ClanController.Instance.GetMemberCount());
        HideButtons();
    }

    public void OnMemberSelect(ListMember member)
    {
        // A hidden panel, or a press on a different card, opens the panel; pressing the same card
        // again while it is shown closes it.
        if (!showButtons || LastMember != member)
        {
            ClanMemberCard item = member as ClanMemberCard;
            if (item != null)
            {
                // If the pressed card is not a ClanMemberCard, selectedMember keeps its previous
                // value.
                selectedMember = item.CurrentMember;
            }

            ClanAdminButtons buttonPanel = AdminButtons.GetComponent<ClanAdminButtons>();

            // Set correct Administration Panel
            if (ClanController.Instance.ViewMode == ClanViewType.MyClan)
            {
                string issuecode = string.Empty;
                // Admin mode appears only in the player's own clan and only when CanPromote allows
                // the selected member; previewed clans always get Simple mode.
                if (ClanController.Instance.CanPromote(selectedMember, out issuecode))
                {
                    buttonPanel.SetMode(EditMode.Admin);
                }
                else
                {
                    buttonPanel.SetMode(EditMode.Simple);
                }
            }
            else
            {
                buttonPanel.SetMode(EditMode.Simple);
            }

            ShowButtons(member);
        }
        else
        {
            HideButtons();
        }

        LastMember = member;
    }

    /// <summary>
    /// Resolves the member from the last pressed card's Index through ClanController, so it returns
    /// current list data rather than the cached selectedMember; it returns null before any card is
    /// pressed.
    /// </summary>
    public ClanMember getSelectedMember()
    {
        if (LastMember != null)
        {
            ClanMember member = ClanController.Instance.getMember(LastMember.Index);
            return member;
        }
        return null;
    }

    public void OpenProfile()
    {
        ClanMember member = getSelectedMember();
        Debug.Log("Profile" + member.Name);
        HideButtons();
        Player.Instance.OpenMemberProfile(member.PlayerID);
    }

    public void Kick()
    {
        ClanMember member = getSelectedMember();

        string issuecode = string.Empty;
        // When the action is refused, the issue code is used as a text key for the information
        // message.
        if (ClanController.Instance.CanKick(member, out issuecode))
        {
            Debug.Log("Kick " + member.Name);
            ServerController.Instance.KickClanMember(member.DynamicID);
        }
        else
        {
            Interface.Instance.ShowMessageWindow(MessageType.Information, TextController.Instance.getText(issuecode));
        }
        // The panel closes whether or not the kick was sent.
        HideButtons();
    }

    public void Demote()
    {
        ClanMember member = getSelectedMember();

        string issuecode = string.Empty;
        if (ClanController.Instance.CanDemote(member, out issuecode))
        {
            Debug.Log("Demote " + member.Name);
            ServerController.Instance.DemoteClanMember(member.DynamicID);
        }
        else
        {
            Interface.Instance.ShowMessageWindow(MessageType.Information, TextController.Instance.getText(issuecode));
        }
        // The panel closes whether or not the demotion was sent.
        HideButtons();
    }

    public void Promote()
    {
        ClanMember member = getSelectedMember();

        string issuecode = string.Empty;
        if (ClanController.Instance.CanPromote(member, out issuecode))
        {
            Debug.Log("Promote " + member.Name);
            ServerController.Instance.PromoteClanMember(member.DynamicID);
        }
        else
        {
            Interface.Instance.ShowMessageWindow(MessageType.Information, TextController.Instance.getText(issuecode));
        }
        // The panel closes whether or not the promotion was sent.
        HideButtons();
    }

    void OnEnable()
    {
        UpdateList();
        UpdateWindow();
        HideButtons();
        edited = false;

        // Only the player's own clan is fetched here; a preview is fetched by the code that opens
        // it and by the FixedUpdate polling.
        if (ClanController.Instance.ViewMode == ClanViewType.MyClan &&
            ClanController.Instance.ClanID > 0)
        {
            ServerController.Instance.GetClanMembers(ClanController.Instance.ClanID);
        }

    }

    /// <summary>
    /// Update member list
    /// </summary>
    void UpdateList()
    {
        int count = ClanController.Instance.GetMemberCount();
        Load(count);
    }

    public void ShowButtons(ListMember member)
    {
        if (member != null)
        {
            showButtons = true;
            Vector3 mempos = member.transform.position;
            Vector3 buttonList = AdminButtons.transform.position;
            // Match positions
            buttonList.y = mempos.y;
            AdminButtons.transform.position = buttonList;
            var position = AdminButtons.transform.localPosition;

            // Only Admin mode is repositioned; in Simple mode the panel keeps the y it got from
            // the card's world position.
            float bottom = GetBottomY();
            float shift = GetShift();
            if (AdminButtons.GetComponent<ClanAdminButtons>().GetEditMode() == EditMode.Admin)
            {
                // With Top.y 83, shift 0 and a card at local y 100, 83 - 100 = -17 is at most -10,
                // so the panel is clamped to 133. Near the bottom (within 100) it goes to bottom +
                // 130; otherwise it is raised 40 above the card.
                if (Mathf.Abs(bottom - member.transform.localPosition.y - shift) < 100)
                {
                    position.y = bottom + 130;
                }
                else
                if (Top.y - member.transform.localPosition.y - shift <= -10)
                {
                    position.y = Top.y + 50;
                }
                else
                {
                    position.y += 40;
                }
            }
            else
            {
                position.y = position.y;
            }
            AdminButtons.transform.localPosition = position;
            AdminButtons.SetActive(true);
        }
    }

    public void HideButtons()
    {
        showButtons = false;
        AdminButtons.SetActive(false);
    }

    public void Search()
    {
        Interface.Instance.CloseClanWindow();
        Interface.Instance.OpenClanSearch();
    }

    void UpdateWindow()
    {
        // Starts from the player's current clan; preview mode replaces this with PreviewClan.
        ClanInfo clan = ClanController.Instance.getCurrentClan();

        if (ClanController.Instance.ViewMode == ClanViewType.Preview)
        {
            Debug.Log("Preview mode");
            clan = ClanController.Instance.PreviewClan;
            ClanLabel.text = TextController.Instance.getText(LabelType.Label_Clan.ToString());
            EditButton.SetActive(false);
            LeaveButton.SetActive(false);
            CreateButton.SetActive(false);
            ThisClanLevel.text = clan.Level.ToString();
            // The join button is turned on only when the player has no clan.
            if (ClanController.Instance.ClanID <= 0)
            {
                JoinButton.SetActive(true);
            }
            AdminButtons.GetComponent<ClanAdminButtons>().SetMode(EditMode.Simple);
        }
        else
        {
            Debug.Log("My Clan Mode");
            ClanLabel.text = TextController.Instance.getText(LabelType.Label_MyClan.ToString());
            JoinButton.SetActive(false);
            if (ClanController.Instance.ClanID > 0)
            {
                ThisClanLevel.text = clan.Level.ToString();
                LeaveButton.SetActive(true);
                CreateButton.SetActive(false);

                // The edit button is shown only for rank value 4.
                if (ClanController.CurrentRank == 4)
                {
                    EditButton.SetActive(true);
                }
                else
                {
                    EditButton.SetActive(false);
                }
            }
            else
            {
                EditButton.SetActive(false);
                LeaveButton.SetActive(false);
                CreateButton.SetActive(true);
            }
        }


        if (clan != null)
        {
            // Clan level settings supply the member cap shown next to the member count.
            ClanLevelInfo info = Storage.Instance.GetClanLevel(clan.Level);
            if (Description != null)
            {
                Description.text = clan.Description;
            }
            ClanName.text = clan.Name.ToUpper();
            TotalPoints.text = clan.Glory.ToString();
            TrophiesLabel.text = clan.MinGlory.ToString();
            TypeLabel.text = ClanController.Instance.GetTypeText(clan.GetJoinType());
            if (clan.ClanID > 0)
            {
                // For example, 12 members in a clan whose level allows 30 display as "12/30"; a
                // clan without a positive ID shows an empty label.
                MembersLabel.text = string.Empty + clan.MembersCount + "/" + info.max_members;
            }
            else
            {
                MembersLabel.text = string.Empty;
            }
        }
    }

    public void Save()
    {
        // An empty description is never saved, and the field is locked again either way.
        if (edited && Description.text.Length > 0)
        {
            ClanController.Instance.Description = Description.text;
        }
        Description.interactable = false;
    }

    public void Edit()
    {
        Close();
        Interface.Instance.ShowClanEditor();
    }

    public void Leave()
    {
        if (ClanController.Instance.ClanID > 0)
        {
            ClanInfo clan = ClanController.Instance.getCurrentClan();
            string issuecode = string.Empty;
            if (ClanController.Instance.CanLeaveClan(clan, out issuecode))
            {
                // After the leave request is sent, Close also resets the view mode to MyClan.
                ServerController.Instance.ClanLeave();
                Close();
            }
            else
            {
                Interface.Instance.ShowMessageWindow(MessageType.Information, TextController.Instance.getText(issuecode));
            }
        }
    }

    public void Join()
    {
        // Joining is possible only from a preview and only when the player has no clan.
        if (ClanController.Instance.ViewMode == ClanViewType.Preview &&
            ClanController.Instance.ClanID <= 0)
        {
            // Join to Clan
            ClanInfo clan = ClanController.Instance.PreviewClan;

            string issuecode = string.Empty;
            if (ClanController.Instance.CanJoinThisClan(clan, out issuecode))
            {
                ServerController.Instance.ClanJoin(clan.ClanID);
            }
            else
            {
                Debug.Log("Can't join this clan. Issue code: " + issuecode);
                Interface.Instance.ShowMessageWindow(MessageType.Information, TextController.Instance.getText(issuecode));
            }
        }
    }

    public void EndEdit(string text)
    {
        Debug.Log(text);
    }

    public void Close()
    {
        // Resetting before closing keeps a preview from being shown the next time the window
        // opens.
        ClanController.Instance.SetVievMode(ClanViewType.MyClan);
        Interface.Instance.CloseClanWindow();
    }

    public void PressStats()
    {
        Interface.Instance.CloseClanWindow();
        Interface.Instance.OpenClanStats();
    }
}
