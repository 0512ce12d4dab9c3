/*
 * Shows a player profile window, either for the local player or for another player held in
 * OnlineBuffer, choosing on each refresh by Player.IsMyProfile. Start records the slide panel's
 * resting position, builds the achievement cards in a two-column grid with LoadList, then fills
 * them and computes the scroll limits in UpdateList before the first UpdateWindow. OnEnable
 * refreshes the window on every later showing. UpdateWindow fills labels, icons and the five hero
 * cards, while OnScroll and VerticalScroll keep the achievement panel between the limits
 * UpdateList computed. Editing the name field sends a new name to the server once it passes length
 * checks.
 */
using UnityEngine;
using System.Collections.Generic;
using SharedData;
using UnityEngine.UI;

/// <summary>
/// Окно: Профиль игрока.
/// </summary>
public class ProfileWindow : MonoBehaviour
{
    public GameObject CardPrefab;
    public Image LeagueIcon;
    public Image FactionIcon;

    /// <summary>
    /// Starts as 4 in Start, then LoadList replaces it with the player's achievement count, which
    /// UpdateList uses to decide how many cards receive data.
    /// </summary>
    private int AchievementCount;
    /// <summary>
    /// Achievement card components in creation order; LoadList only appends, so entries already
    /// present are reused rather than duplicated.
    /// </summary>
    public List < ListMember > CardList = new List < ListMember > ();

    /// <summary>
    /// Этот список содержит указатели на карточки героев.
    /// </summary>
    public List < HeroProfileCard > HeroesList = new List < HeroProfileCard > ();
    public ScrollRect SlideArea;
    public GameObject SlideObject;
    /// <summary>
    /// Local position of SlideObject captured in InitWindow; the scroll code snaps back to it when
    /// the panel is scrolled down to the lower limit.
    /// </summary>
    private Vector3 InitPos;

    /// <summary>
    /// Local position of the first achievement card; offsetX is the step to the second column and
    /// offsetY the step down to the next row.
    /// </summary>
    public Vector3 CardsPos;
    public float offsetY, offsetX;

    private bool AllowPress = true;

    /// <summary>
    /// Upper y-limit for SlideObject while scrolling, set in UpdateList; it stays 0 until
    /// UpdateList runs.
    /// </summary>
    private float MaxBottom;
    /// <summary>
    /// Lower y-limit, equal to InitPos.y once UpdateList has run.
    /// </summary>
    private float DefaultBottom;
    public float BottomOffset;
    /// <summary>
    /// With these defaults RowCount exceeds VisibleRows by one, so scrolling is enabled and the
    /// panel may move one offsetY plus BottomOffset.
    /// </summary>
    private int VisibleRows = 1;
    private int RowCount = 2;

    public Text RatingLabel;
    public Text BattlesLabel;
    public Text SiegeLabel;
    public Text TroopsLabel;
    public Text HiredLabel;
    public Text ClanName;
    public Text StatusLabel;
    public Text LvlLabel;
    public Text ExpLabel;
    public InputField NameInput;
    /// <summary>
    /// Public data of the viewed player, only filled when showing someone else's profile.
    /// </summary>
    private Player.PublicData Profile;

    /// <summary>
    /// Order matters: InitWindow must run before UpdateList, which reads InitPos to set the scroll
    /// limits, and LoadList must create the cards before UpdateList hands them data.
    /// </summary>
    private void Start ()
    {
        InitWindow ();

        AchievementCount = 4;

        LoadList (AchievementCount);
        UpdateList ();
        UpdateWindow ();
    }

    private void OnEnable ()
    {
        UpdateWindow ();
    }

    public void UpdateWindow ()
    {
        // Clan fields are cleared first so they stay empty when the own player has no clan or no
        // preview clan is loaded for another player.
        ClanName.text = string.Empty;
        StatusLabel.text = string.Empty;
        if ( Player.IsMyProfile )
        {
            NameInput.interactable = true;
            RatingLabel.text = Player.Instance.Glory.ToString ();

            BattlesLabel.text = Player.Instance.BattlesWon.ToString ();
            SiegeLabel.text = Player.Instance.SiegesWon.ToString ();
            TroopsLabel.text = Player.Instance.HeroesConsumed.ToString ();
            HiredLabel.text = Player.Instance.HeroesHired.ToString ();
            NameInput.text = Player.Instance.Name;
            LvlLabel.text = Player.Instance.Level.ToString ();


            int leagueID = LeagueController.CurrentLeague;
            int iconID = Player.Instance.IconID;
            // When no level info is found the label shows the experience alone, for example 350
            // instead of 350/1000.
            LevelStat nextLevelStats = BalanceController.Instance.GetLevelInfo (Player.Instance.Level);

            if ( nextLevelStats != null)
            {
                ExpLabel.text = "" + Player.Instance.Exp + "/"+nextLevelStats.TotalExp;
            }
            else
            {
                ExpLabel.text = "" + Player.Instance.Exp;
            }


            // A league id of zero or less falls back to league 1, so an unranked player still gets
            // an icon.
            if ( leagueID <= 0 )
            {
                leagueID = 1;
            }

            // Icons are assigned only when the storage lookup finds one; otherwise the previous
            // sprite stays. SetNativeSize resizes the image to the new sprite.
            Sprite leagueIcon = Storage.Instance.GetLeagueIcon (leagueID);

            if ( leagueIcon != null )
            {
                LeagueIcon.sprite = leagueIcon;
                LeagueIcon.SetNativeSize ();
            }


            Sprite cultureIcon = Storage.Instance.getProfile (iconID);

            if ( cultureIcon != null )
            {
                FactionIcon.sprite = cultureIcon;
                FactionIcon.SetNativeSize ();
            }


            LoadHeroes ();

            // Clan name and rank are shown only for a positive clan id.
            if ( ClanController.Instance.ClanID > 0 )
            {
                ClanName.text = ClanController.Instance.ClanName;
                StatusLabel.text = ClanController.Instance.getClanRankName (ClanController.CurrentRank);
            }
        }
        else
        {
            NameInput.interactable = false;
            // Another player's data comes from OnlineBuffer; the name field is read-only and
            // experience is left blank.
            Profile = OnlineBuffer.Instance.OnlineProfile.data;

            LvlLabel.text = OnlineBuffer.Instance.OnlineProfile.level.ToString ();
            ExpLabel.text = string.Empty;

            RatingLabel.text = Profile.Rating.ToString ();

            BattlesLabel.text = Profile.Wins.ToString ();
            SiegeLabel.text = Profile.Sieges.ToString ();
            TroopsLabel.text = Profile.HeroesUsed.ToString ();
            HiredLabel.text = Profile.HeroesHired.ToString ();
            NameInput.text = Profile.Name;

            int iconID = Profile.IconID;

            int leagueID = OnlineBuffer.Instance.OnlineProfile.league_id;

            // Clan name comes from the previewed clan, while the rank is taken from the viewed
            // profile.
            if ( ClanController.Instance.PreviewClan != null )
            {
                ClanName.text = ClanController.Instance.PreviewClan.Name;
                StatusLabel.text = ClanController.Instance.getClanRankName (OnlineBuffer.Instance.OnlineProfile.rank);
            }

            if ( leagueID <= 0 )
            {
                leagueID = 1;
            }

            // Unlike the own-profile branch, the league id is resolved through BalanceController
            // and the icon fetched by the returned league's ID.
            LeagueStat league = BalanceController.Instance.GetLeague (leagueID);

            Sprite leagueIcon = Storage.Instance.GetLeagueIcon (league.ID);

            if ( leagueIcon != null )
            {
                LeagueIcon.sprite = leagueIcon;
                LeagueIcon.SetNativeSize ();
            }

            Sprite cultureIcon = Storage.Instance.getProfile (iconID);

            if ( cultureIcon != null )
            {
                FactionIcon.sprite = cultureIcon;
                FactionIcon.SetNativeSize ();
            }

            LoadHeroes ();

        }
    }

    /// <summary>
    /// Reads the name from NameInput. The minimum length of 4 is checked before trimming, so
    /// surrounding spaces count toward it. The trimmed name must then pass checkValidInput with the
    /// bounds 4 and 18 before it is sent to the server.
    /// </summary>
    public void OnNameChange (string label)
    {
        string newname = NameInput.text;

        if ( newname.Length >= 4 )
        {
            newname = newname.Trim ();
            if(TextController.checkValidInput(newname, 4, 18))
            {
                ServerController.Instance.SetUserName (newname);
            }
        }
    }

    public void OpenMyProfile ()
    {
        // Closes this window through Interface before asking it to open the own profile.
        CloseWindow ();
        Interface.Instance.OpenMyProfile ();
    }

    /// <summary>
    /// Fills exactly five hero cards, so HeroesList needs at least five entries. Cards past the
    /// hero count are hidden. On another player's profile a null hero entry skips SetProfile,
    /// leaving that card as the previous fill left it.
    /// </summary>
    private void LoadHeroes ()
    {
        int heroCount = 0;

        List < Hero > heroesList = new List < Hero > ();

        if ( Player.IsMyProfile )
        {
            // The own team is read slot by slot through getBattleHero, so only the count is needed
            // here.
            heroCount = Player.Instance.getTeamCount ();
        }
        else
        {
            heroesList = OnlineBuffer.Instance.OnlineProfile.HeroesList;
            heroCount =  heroesList.Count;
        }
        

        for ( int i = 0; i < 5; i++ )
        {
            HeroProfileCard card = HeroesList[i];

            if ( i < heroCount )
            {
                if ( Player.IsMyProfile )
                {
                    Hero h = Player.Instance.getBattleHero(i);
                    card.SetProfile(h);
                }
                else
                {
                    Hero h = heroesList[i];
                    if (h!=null)
                    {
                        card.SetProfile(h);
                    }

                }

            }
            else
            {
                card.Hide();
            }
        }



    }



    private void InitWindow ()
    {
        InitPos = SlideObject.transform.localPosition;
    }

    // Update is called once per frame
    private void Update ()
    {
    }

    /// <summary>
    /// Lays out cards two per row: after an even index x moves right by offsetX, after an odd index
    /// y drops by offsetY and x returns to CardsPos.x. With CardsPos (0,0), offsetX 200 and offsetY
    /// 150, cards 0 to 3 sit at (0,0), (200,0), (0,-150) and (200,-150). Only indices past the
    /// existing CardList count get a new instance, but the position advances for every index.
    /// </summary>
    private void LoadList (int memberCount)
    {
        AchievementCount = Player.Instance.AchievementList.Count;

        int existCount = CardList.Count;
        int needCount = memberCount;
        
        Vector3 pos = CardsPos;

        float count = AchievementCount / 2f;

        // Half the achievement count rounded away from zero, so 5 achievements give 2.5 and then 3
        // rows; the value is only logged.
        int rows = (int)System.Math.Round(count, System.MidpointRounding.AwayFromZero);

        Debug.Log ("rows" + rows);

        for ( int i = 0; i < needCount; i++ )
        {
            if ( i + 1 > existCount )
            {
                GameObject card = (GameObject)Instantiate (CardPrefab, pos, Quaternion.identity);

                // SetParent keeps the world transform by default, so local scale and position are
                // reset afterwards to place the card relative to SlideObject.
                card.transform.SetParent (SlideObject.transform);
                card.transform.localScale = Vector3.one;
                card.transform.localPosition = pos;
                ListMember member = card.GetComponent < ListMember> ();
                CardList.Add (member);
                CardList[i].gameObject.SetActive (true); 

            }

            if (((i + 1) % 2) == 0)
            {
                pos.y -= offsetY;
                pos.x = CardsPos.x;
            }
            else
            {
                pos.x += offsetX;
            }
        }
    }

    public void OnPress ()
    {
        Debug.Log ("Pressed");
    }

    /// <summary>
    /// When all rows fit, scrolling is cancelled and the panel snapped back to its resting
    /// position.
    /// </summary>
    public void OnScroll (Vector2 dir)
    {
        AllowPress = false;

        if ( RowCount <= VisibleRows )
        {
            SlideArea.StopMovement ();
            SlideObject.transform.localPosition = InitPos;
            return;
        }

        VerticalScroll (dir);
    }

    /// <summary>
    /// Direction is taken from the scroll rect's current velocity rather than the argument. Moving
    /// up, the panel is clamped at MaxBottom; moving down, it is snapped to InitPos once it reaches
    /// DefaultBottom.
    /// </summary>
    private void VerticalScroll (Vector2 dir)
    {
        dir = SlideArea.velocity;

        if ( RowCount > VisibleRows )
        {
            if ( dir.y > 0f )
            {
                if ( SlideObject.transform.localPosition.y >= MaxBottom )
                {
                    SlideArea.StopMovement ();

                    Vector3 pos = SlideObject.transform.localPosition;
                    pos.y = MaxBottom;
                    SlideObject.transform.localPosition = pos;
                }
            }
            else if ( dir.y < 0f )
            {
                if ( SlideObject.transform.localPosition.y <= DefaultBottom )
                {
                    SlideArea.StopMovement ();
                    SlideObject.transform.localPosition = InitPos;
                }
            }
        }
    }
    


    public void CloseWindow ()
    {
        Interface.Instance.ClosePlayerWindow ();
    }

    private void UpdateList ()
    {
        // The upper limit is the resting y plus one offsetY per hidden row plus BottomOffset. With
        // InitPos.y 0, two rows, one visible, offsetY 150 and BottomOffset 20, MaxBottom is 170.
        int visRows = RowCount - VisibleRows;

        if ( visRows < 0 )
        {
            visRows = 0;
        }

        DefaultBottom = InitPos.y;
        MaxBottom = DefaultBottom + (visRows * offsetY) + BottomOffset;

        int index = 0;

        // The foreach casts each CardList entry to AchievementCard; cards at or past the
        // achievement count receive no data.
        foreach ( AchievementCard card in CardList )
        {
            if ( index < AchievementCount )
            {
                card.SetData(index);
            }

            index++;
        }
    }
}
