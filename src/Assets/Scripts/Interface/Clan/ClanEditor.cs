/*
 * Form used both to create a new clan and to edit the current one. Awake fills the join-type and
 * country pickers once. OnEnable shows either the Create or the Save button and, when a clan ID
 * exists, preloads the fields from ClanController. Save (admins only) and Create (gated by gold)
 * both run ParseInput first. ParseInput validates the text fields and copies them into private
 * members, which the ServerController call then sends. On success the window closes and, if a clan
 * exists, the clan window reopens.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using static Enums;

public class ClanEditor : MonoBehaviour {

    public InputField NameField;
    public InputField DescField;
    public InputField GloryField;
    public SelectField JoinTypeField;
    public SelectField CountryField;
    public GameObject SaveButton;
    public GameObject CreateButton;

    /// <summary>
    /// Filled only by ParseInput. An empty description or glory field leaves the value from an
    /// earlier parse (or the default) in place, and that value is sent.
    /// </summary>
    private int JoinType;
    private string Name;
    private string Desc;
    private int Country;
    private int Glory;

    void Awake()
    {
        // Running this in Awake rather than OnEnable fills the pickers once, so reopening the
        // window does not duplicate the options.
        LoadFields();
    }

	void Start () 
    {

	}
	
    void LoadFields()
    {
        string t1 = TextController.Instance.getText(Enums.LabelType.Label_JoinType1.ToString());
        // Keys are the JoinType enum values, so GetCurrentKey later yields the integer the server
        // call receives.
        JoinTypeField.AddValue((int)global::JoinType.Open, t1);

        string t2 = TextController.Instance.getText(Enums.LabelType.Label_JoinType2.ToString());
        JoinTypeField.AddValue((int)global::JoinType.Invitations, t2);

        string t3 = TextController.Instance.getText(Enums.LabelType.Label_JoinType3.ToString());
        JoinTypeField.AddValue((int)global::JoinType.Closed, t3);

        Dictionary<int, string> ctr_list = Storage.Instance.CountryDictionary;
        foreach(KeyValuePair<int, string> ctr in ctr_list)
        {
            CountryField.AddValue(ctr.Key, ctr.Value);
        }

    }

    void OnEnable()
    {
        UpdateWindow();
    }

    public void PlusGlory()
    {
        string value = GloryField.text;
        int val = 0;
        // A failed parse leaves val at 0, so pressing plus on non-numeric text gives "1".
        int.TryParse(value, out val);
        val += 1;
        GloryField.text = val.ToString();
    }

    public void MinusGlory()
    {
        string value = GloryField.text;
        int val = 0;
        int.TryParse(value, out val);
        val -= 1;
        // Clamps at zero: "0" stays "0" after a press.
        if (val < 0)
        {
            val = 0;
        }
        GloryField.text = val.ToString();
    }

    void UpdateWindow()
    {
        if (!ClanController.Joined)
        {
            CreateButton.SetActive(true);
            SaveButton.SetActive(false);
        }
        else
        {
            SaveButton.SetActive(true);
            CreateButton.SetActive(false);
        }

        // Fields are preloaded only when a clan exists; otherwise they keep whatever text they
        // already had.
        if(ClanController.Instance.ClanID > 0)
        {
            NameField.text = ClanController.Instance.ClanName;
            DescField.text = ClanController.Instance.Description;
            GloryField.text = ClanController.Instance.MinGlory.ToString();

            JoinTypeField.SetCurrentKey(ClanController.Instance.JoinType);
            
            CountryField.SetCurrentKey(ClanController.Instance.CountryID);
        }
    }

    public void CloseWindow()
    {
        Interface.Instance.CloseClanEditor();
        // Returns to the clan window only if the player has a clan, so cancelling creation just
        // closes the editor.
        if(ClanController.Instance.ClanID > 0)
        {
            Interface.Instance.OpenClanWindow();
        }
    }

    public void Save()
    {
        // Only the Admin rank may save; other ranks get message msg.clan.9 and nothing is sent.
        if (ClanController.CurrentRank == (int)ClanRank.Admin)
        {
            if (ParseInput())
            {
                ServerController.Instance.EditClan(Name, Desc, JoinType, Glory, Country);
                CloseWindow();
            }
            else
            {
                Interface.Instance.DebugOutToConsole(0, "Not correct clan info");
                Interface.Instance.ShowMessageWindow(MessageType.Information, TextController.Instance.getText("msg.clan.10"));
            }
        }
        else
        {
            Interface.Instance.DebugOutToConsole(0, "You have no right to edit clan");
            Interface.Instance.ShowMessageWindow(MessageType.Information, TextController.Instance.getText("msg.clan.9"));
        }

    }

    public void Create()
    {
        // Gold is only compared here, not deducted. If ParseInput fails in this branch, no message
        // is shown and the window stays open.
        if (Player.Instance.Gold >= BalanceController.ClanCreatePrice)
        {
            if (ParseInput())
            {
                ServerController.Instance.CreateClan(Name, Desc, JoinType, Glory, Country);
                CloseWindow();
            }
        }
        else
        {
            Interface.Instance.DebugOutToConsole(0, "Need " + BalanceController.ClanCreatePrice + "gold  to create clan");
            Interface.Instance.ShowNeedResource(BalanceController.ClanCreatePrice, ResourceType.Gold);
        }
    }

    private bool ParseInput()
    {
        bool accept = true;
        // The name is required: an empty field fails. A filled field must pass checkValidInput
        // with bounds 3 and 20.
        if (NameField.text.Length > 0)
        {
            if (TextController.checkValidInput(NameField.text, 3, 20))
            {
                Name = NameField.text;
                Debug.Log("Correct name");
            }
            else
            {
                Debug.Log("Not valid name");
                accept = false;
            }
        }
        else
        {
            accept = false;
        }


        // The description is optional; when it is filled it is checked with bounds 3 and 76.
        if (DescField.text.Length > 0)
        {
            if (TextController.checkValidInput(DescField.text, 3, 76))
            {
                Desc = DescField.text;
                Debug.Log("Correct description"+Desc.Length);
            }
            else
            {
                Debug.Log("Not valid description");
                accept = false;
            }
        }

        if (GloryField.text.Length > 0)
        {
            if (TextController.checkValidInput(GloryField.text, 1, 6))
            {
                // If the parse fails, Glory becomes 0.
                int.TryParse(GloryField.text, out Glory);
                Debug.Log("Correct glory");
            }
            else
            {
                Debug.Log("Not valid glory value");
                accept = false;
            }
        }

        // Country and join type are read whatever the outcome of the checks above.
        Country = CountryField.GetCurrentKey();
        JoinType = JoinTypeField.GetCurrentKey();

        return accept;
    }
}
