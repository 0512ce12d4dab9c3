/*
 * Clan search screen built on MemberList. The rows come from ClanController's search results.
 * Filters come from a join-type dropdown (TypesList), a country list that calls SelectCountry, and
 * numeric range fields. Search sends these filters to ServerController, and
 * ClanController.OnSearchUpdate then reloads the list and resets the scroll. Pressing a row stores
 * its clan in SelectedClan and toggles floating manage buttons placed beside it. Request, Join and
 * ShowClan act on that stored clan. A click outside the tagged areas hides the buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using static Enums;

public class ClanSearchWindow : MemberList {

    /// <summary>
    /// Set by the first instance only; the localized "select" labels are also loaded only for that
    /// instance.
    /// </summary>
    public static ClanSearchWindow Instance;

    public TextList TypesList;
    public GameObject ManageButtons;
    public GameObject ClanCreateButton;
    public GameObject ClanSimpleButton;

    public GameObject CountryListObject;

    public Text CountryLabel;
    public Text TypeLabel;

    /// <summary>
    /// Used with showButtons so that pressing the same row twice hides the buttons.
    /// </summary>
    ListMember LastMember;

    ClanInfo SelectedClan;


    public bool CountryActive = false;
    public bool TypesActive = false;

    /// <summary>
    /// Both start at their default value 0. Type 0 is labelled "ALL" in OnTypePress, and
    /// CountryCode 0 is sent when no country has been picked.
    /// </summary>
    JoinType ClanType;
    int CountryCode;


    public InputField LevelMin;
    public InputField LevelMax;
    public InputField MembersMin;
    public InputField MemberMax;
    public InputField GloryField;
    public InputField MinGlory;
    public InputField MaxGlory;

    /// <summary>
    /// Fallbacks used by Search when a field is empty or fails validation; e.g. an empty maximum
    /// level sends 10.
    /// </summary>
    int min_level_init = 0;
    int max_level_init = 10;
    int min_members_init = 1;
    int max_members_init = 20;
    int min_glory_init = 0;
    int max_glory_init = 5000;
    int glory_init = 0;


    /// <summary>
    /// Passed to the base list layout in Start; Top.y is also used by ShowButtons to place the
    /// buttons above the first row.
    /// </summary>
    Vector3 Top = new Vector3(0, 82, 0);
    float CardOffset = 44f;
    int VisibleMembers = 7;

    public bool AllowSelect = true;

    string CurrentCountry = "SELECT";
    string ClanTypeText = "SELECT";

    bool showButtons = false;


    /// <summary>
    /// Tags that isObjectSelected checks: a click on anything else hides the manage buttons.
    /// </summary>
    string[] ActiveTags = { "ScrollArea", "AdminButtons" };

    /// <summary>
    /// Scroll position restored after each reload so that new results start at the top.
    /// </summary>
    Vector3 InitScroll = new Vector3(0f, 50.10f, 0f);

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;

            ClanTypeText = TextController.Instance.getText(Enums.LabelType.Label_Select.ToString());
            CurrentCountry = TextController.Instance.getText(Enums.LabelType.Label_Select.ToString());
        }
    }

    void Start()
    {
        // Runs once per object, after the first OnEnable, so the list is loaded here again once
        // the layout parameters are set.
        OnSelect += OnMemberSelect;
        SetParametersVertical(Top, CardOffset, VisibleMembers);
        UpdateList();
        UpdateWindow();
        TypesList.onMemberPress = new TextList.OnMemberPress(OnTypePress);
        TypesList.getMemberCount = new TextList.GetMemberCount(GetClanTypeCount);

        ClanController.OnSearchUpdate += OnServerUpdate;
    }

    public int GetClanTypeCount()
    {
        return ClanController.JoinTypesCount + 1;
    }

    void Update()
    {
        // Each left click re-enables pressing. The buttons are hidden unless the click landed on
        // the scroll area or the admin buttons.
        if(Input.GetMouseButtonDown( 0 ))
        {
            SetAllowPress(true);
            if(!MainController.Instance.isObjectSelected(ActiveTags))
            {
                HideButtons();
            }

        }
    }

    void OnServerUpdate()
    {
        UpdateList();
        UpdateWindow();
        // New results reuse the rows, so the scroll is reset to keep the first result visible.
        ResetScroll();
    }

    void OnEnable()
    {
        UpdateList();
        UpdateWindow();
        HideButtons();
        ResetScroll();
        if (ClanController.Joined == false)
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

    void ResetScroll()
    {
        SlideObject.transform.localPosition = InitScroll;
    }

    public void OpenTypes()
    {
        // The same button both opens and closes the type list.
        if(TypesActive == false)
        {

            TypesList.gameObject.SetActive(true);
            TypesActive = true;
        }
        else
        {
            CloseTypes();
        }

    }

    public void CloseTypes( )
    {
        TypesList.gameObject.SetActive(false);
        TypesActive = false;
    }

    public void OpenContries()
    {
        if (CountryActive == false)
        {
            Debug.Log("Show Country");
            CountryListObject.SetActive(true);
            CountryActive = true;
        }
        else
        {
            HideCountries();
        }
    }

    public void HideCountries()
    {
        Debug.Log("Hide Country");
        CountryListObject.SetActive(false);
        CountryActive = false;
    }

    void UpdateList()
    {
        int count = ClanController.Instance.getSearchCount();

        // Load rebuilds the rows for the current number of results.
        Load(count);
    }

    void UpdateWindow()
    {
        CountryLabel.text = CurrentCountry;
        TypeLabel.text = ClanTypeText;
    }

    public void OnScroll(Vector2 dir)
    {
        // Passes the result count so the base class can bound the scroll. The buttons are hidden
        // because their position was tied to the row.
        OnScroll(dir, ClanController.Instance.getSearchCount());
        HideButtons();
    }

    public void OnTypePress(object obj) 
    {
        TypeCard card = (TypeCard)obj;

        ClanType = card.Type;

        // Type 0 gets the literal "ALL", which is not localized; the other types take their text
        // from ClanController.
        if ((int)ClanType != 0)
        {
            ClanTypeText = ClanController.Instance.GetTypeText(ClanType);
        }
        else
        {
            ClanTypeText = "ALL";
        }
        UpdateWindow();
        
        // Closing is deferred by 0.1 s through Invoke by method name, so renaming CloseTypes would
        // silently stop it.
        Invoke("CloseTypes", 0.1f);
    }

    public void OnMemberSelect(ListMember member) 
    {
        Debug.Log("Clan Selected");
        ClanSearchCard card = (ClanSearchCard)member;
        SelectedClan = card.CurrentClan;

        // A press on a new row moves the buttons to it, and a second press on the same row hides
        // them.
        if (showButtons == false || LastMember != member)
        {
            ShowButtons(member);
        }
        else
        {
            HideButtons();
        }

        LastMember = member;
    }

    public void OnPanelPress()
    {
        Debug.Log("Panel Press");
    }

    public void Search()
    {
        // проверка ввода уровня
        int min_level = min_level_init;
        int max_level = max_level_init;
        int min_members = min_members_init;
        int max_members = max_members_init;
        int min_glory = min_glory_init;
        int max_glory = max_glory_init;
        int glory = glory_init;

        // Each filter below follows the same pattern. An empty or invalid field keeps the default,
        // and a negative number resets the field text to the default. For example, "-3" sets
        // LevelMin back to "0" and sends 0, while "5" sends 5.
        if (LevelMin.text.Length > 0)
        {
            if (TextController.checkValidInput(LevelMin.text, 1, 2))
            {
                int value = int.Parse(LevelMin.text);
                if (value < 0)
                {
                    LevelMin.text = min_level.ToString();
                }
                else
                {
                    min_level = value;
                }
            }
        }

        if (LevelMax.text.Length > 0)
        {
            if (TextController.checkValidInput(LevelMax.text, 1, 2))
            {
                int value = int.Parse(LevelMax.text);
                if (value < 0)
                {
                    LevelMax.text = max_level.ToString();
                }
                else
                {
                    max_level = value;
                }
            }
        }

        if (MembersMin.text.Length > 0)
        {
            if (TextController.checkValidInput(MembersMin.text, 1, 4))
            {
                int value = int.Parse(MembersMin.text);
                if (value < 0)
                {
                    MembersMin.text = min_members.ToString();
                }
                else
                {
                    min_members = value;
                }
            }
        }

        if (MemberMax.text.Length > 0)
        {
            if (TextController.checkValidInput(MemberMax.text, 1, 4))
            {
                int value = int.Parse(MemberMax.text);
                if (value < 0)
                {
                    MemberMax.text = max_members.ToString();
                }
                else
                {
                    max_members = value;
                }
            }
        }

        // проверка ввода репутации
        if (MinGlory.text.Length > 0)
        {
            if (TextController.checkValidInput(MinGlory.text, 1, 6))
            {
                int value = int.Parse(MinGlory.text);
                if (value < 0)
                {
                    MinGlory.text = min_glory.ToString();
                }
                else
                {
                    min_glory = value;
                }
            }
        }

        if (MaxGlory.text.Length > 0)
        {
            if (TextController.checkValidInput(MaxGlory.text, 1, 6))
            {
                int value = int.Parse(MaxGlory.text);
                if (value < 0)
                {
                    MaxGlory.text = max_glory.ToString();
                }
                else
                {
                    max_glory = value;
                }
            }
        }

        if (GloryField.text.Length > 0)
        {
            if (TextController.checkValidInput(GloryField.text, 1, 6))
            {
                int value = int.Parse(GloryField.text);
                if (value < 0)
                {
                    GloryField.text = glory.ToString();
                }
                else
                {
                    glory = value;
                }
            }
        }

        int type_join = (int)ClanType;

        // The name filter is always empty. The exact glory value is sent alongside the min/max
        // glory range.
        ServerController.Instance.ClanSearch(string.Empty, min_level, max_level, min_glory, max_glory, min_members, max_members, type_join, glory, CountryCode);
        Debug.Log("Country:"+CurrentCountry);
        Debug.Log("Type:"+ClanTypeText);
    }

    public void ShowButtons(ListMember member)
    {
        if (member != null)
        {
            showButtons = true;
            Vector3 obj_pos = member.transform.position;

            // First aligns the buttons' world y with the row, then adjusts their local y. Near the
            // bottom (within 100 units) they snap to bottom + 130. At 10 or more units above Top
            // they go to Top.y + 50, i.e. 132. Otherwise they move up 20.
            Vector3 rbtn_pos = ManageButtons.transform.position;
            rbtn_pos.y = obj_pos.y;
            ManageButtons.transform.position = rbtn_pos;


            Vector3 rbtn_pos2 = ManageButtons.transform.localPosition;

            float bottom = GetBottomY();
            float shift = GetShift();

            if (Mathf.Abs(bottom - member.transform.localPosition.y - shift) < 100f)
            {
                rbtn_pos2.y = bottom + 130f;
            }
            else if (Top.y - member.transform.localPosition.y - shift <= -10f)
            {
                rbtn_pos2.y = Top.y + 50f;
            }
            else
            {
                rbtn_pos2.y += 20f;
            }
            ManageButtons.transform.localPosition = rbtn_pos2;

            // SelectedClan is set in OnMemberSelect before this call, so the buttons reflect the
            // pressed row.
            ManageButtons.GetComponent<ClanManageButtons>().SetState(SelectedClan);
            ManageButtons.SetActive(true);
        }
    }

    public void HideButtons()
    {
        showButtons = false;
        ManageButtons.SetActive(false);
    }

    public void SelectCountry(int code, string name)
    {
        // Deferred by name like CloseTypes. The code and name are stored now, and the list closes
        // 0.1 s later.
        Invoke("HideCountries", 0.1f);
        CurrentCountry = name;
        CountryCode = code;
        UpdateWindow();
    }

    public void Close()
    {
        Interface.Instance.CloseClanSearch();
    }

    public void PressClan()
    {
        Close();
        // The view mode must be set before the clan window opens, since that window is shown right
        // after.
        ClanController.Instance.SetVievMode(ClanViewType.MyClan);
        Interface.Instance.OpenClanWindow();
    }

    public void PressStats()
    {
        Close();
        Interface.Instance.OpenClanStats();
    }

    public void Request()
    {
        Debug.Log("Send Request");
        if (SelectedClan != null)
        {
            string message = string.Empty;
            // On refusal, message holds a text key that is localized for the popup.
            bool can_join = ClanController.Instance.CanJoinThisClan(SelectedClan, out message);

            if( can_join )
            {
                // On success the buttons stay visible; the result arrives through the server call.
                ServerController.Instance.ClanSendRequest(SelectedClan.ClanID);
            }
            else
            {
                Debug.Log("Can't join this clan. Issue code: " + message); 
                Interface.Instance.ShowMessageWindow(MessageType.Information, TextController.Instance.getText(message));
                HideButtons();
            }
        }
    }

    public void Join()
    {
        Debug.Log("Join");
        if (SelectedClan != null)
        {
            string message = string.Empty;
            bool can_join = ClanController.Instance.CanJoinThisClan(SelectedClan, out message);

            if( can_join )
            {
                ServerController.Instance.ClanJoin(SelectedClan.ClanID);
            }
            else
            {
                Debug.Log("Can't join this clan. Issue code: " + message); 
                Interface.Instance.ShowMessageWindow(MessageType.Information, TextController.Instance.getText(message));
                HideButtons();
            }
        }
    }

    public void CreateClan()
    {
        // The same client-side gold check as the editor's Create; here it only decides whether the
        // editor opens.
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

    public void ShowClan()
    {
        // Uses the clan from the last pressed row. Members are requested before the preview window
        // opens.
        ServerController.Instance.GetClanMembers(SelectedClan.ClanID);
        Debug.Log("Show Clan Profile");
        ClanController.Instance.SetPreviewClan(SelectedClan);
        ClanController.Instance.SetVievMode(ClanViewType.Preview);
        Close();
        Interface.Instance.OpenClanWindow();
    }
}
