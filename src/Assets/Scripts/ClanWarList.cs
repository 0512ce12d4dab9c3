/*
 * Drives the clan war window: a scrolling list of member cards sized by ClanWarController's member
 * count, plus a header comparing your clan's rating with the enemy's. Start sets the vertical
 * layout before the first load, and OnEnable reloads the list and header each time the window is
 * shown. Each rating becomes a fraction of MaxRating, which sets both the fill and the colour of a
 * bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanWarList : MemberList
{
    public static ClanWarList Instance;

    public Text WindowTitle;
    public Image Clan1Status;
    public Image Clan2Status;
    public Text Clan1Name;
    public Text Clan2Name;
    public Text Clan1Scores;
    public Text Clan2Scores;
    public Text ScoresLabel;

    public Color ColorRed;
    public Color ColorOrange;
    public Color ColorYellow;
    public Color ColorGreenLight;
    public Color ColorGreenDark;

    /// <summary>
    /// These are the vertical layout values applied in Start: the first card's position, the
    /// spacing between cards, and how many cards are visible at once.
    /// </summary>
    private Vector3 Top = new Vector3(0, 74, 0);
    private float CardOffset = 35.5f;
    private int VisibleMembers = 8;

    // Use this for initialization
    void Start()
    {
        SetParametersVertical(Top, CardOffset, VisibleMembers);
        UpdateList();
        UpdateWindow();
    }

    void OnEnable()
    {
        UpdateList();
        UpdateWindow();

    }

    void UpdateList()
    {
        int count = ClanWarController.Instance.GetMemberCount();
        Load(count);
    }

    public void UpdateWindow()
    {
        Clan1Name.text = ClanWarController.Instance.YourClanName.ToUpper();
        Clan2Name.text = ClanWarController.Instance.EnemyClanName.ToUpper();

        // Casting to float avoids integer division, so 45 of 100 gives 0.45 and a yellow bar.
        float Bar1Percent = (float)ClanWarController.Instance.YourClanRating / (float)ClanWarController.Instance.MaxRating;
        SetProgress(Clan1Status, Bar1Percent);
        float Bar2Percent = (float)ClanWarController.Instance.EnemyClanRating / (float)ClanWarController.Instance.MaxRating;
        SetProgress(Clan2Status, Bar2Percent);

        Clan1Scores.text = string.Empty + ClanWarController.Instance.YourClanRating + " OF " + ClanWarController.Instance.MaxRating;
        Clan2Scores.text = string.Empty + ClanWarController.Instance.EnemyClanRating + " OF " + ClanWarController.Instance.MaxRating;

        // Only the first two entries are read, and they are shown as "a:b".
        int[] scores = ClanWarController.Instance.getWarScores();

        ScoresLabel.text = string.Empty + scores[0] + ":" + scores[1];

    }

    void SetProgress(Image bar, float value)
    {
        bar.fillAmount = value;
        // The bands are checked from low to high, and each one includes its upper bound, so 0.2 is
        // red and 0.21 is orange. A value above 1 leaves the bar's colour unchanged.
        if (value <= 0.2f)
        {
            bar.color = ColorRed;
        }
        else if (value <= 0.4f)
        {
            bar.color = ColorOrange;
        }
        else if (value <= 0.6f)
        {
            bar.color = ColorYellow;
        }
        else if (value <= 0.8f)
        {
            bar.color = ColorGreenLight;
        }
        else if (value <= 1f)
        {
            bar.color = ColorGreenDark;
        }
    }

    /// <summary>
    /// Forwards the scroll direction to the base list handler, together with the current member
    /// count.
    /// </summary>
    public void OnScroll(Vector2 dir)
    {
        OnScroll(dir, ClanWarController.Instance.GetMemberCount());
    }

    public void Close()
    {
        Interface.Instance.CloseClanWarList();
    }
}
