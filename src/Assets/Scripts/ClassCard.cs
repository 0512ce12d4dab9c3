/*
 * Holds two UI behaviours. SelectField is a cycling picker over an IndexedDictionary that maps int
 * keys to strings; it tracks a current index and mirrors the current string into TextField.
 * ClassCard displays one SubClass loaded from BalanceController, including its hero model, up to
 * three bonus effects with percentages and icons, its name and its price. On Select it pushes
 * itself to the ClassWindow singleton.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectField : MonoBehaviour
{
    public Text TextField;

    /// <summary>
    /// Position in ContentList's index order, read back through KeyAtIndex and ElementAtIndex.
    /// </summary>
    private int currentIndex;
    private IndexedDictionary ContentList = new IndexedDictionary();
    private string currentValue = string.Empty;

    void Start()
    {
        // Picks the first entry only if values were already added; values added later are not
        // shown until another call updates TextField.
        SetDefault();
    }

    public void AddValue(int key, string text)
    {
        // Duplicate keys are ignored, so the first text added for a key is kept.
        if (!ContentList.ContainsKey(key))
        {
            ContentList.Add(key, text);
        }
    }

    public int GetCurrentKey()
    {
        if (ContentList.Count > 0)
        {
            return ContentList.KeyAtIndex(currentIndex);
        }
        // Returns 0 for an empty list, which is indistinguishable from a real key 0.
        return 0;
    }

    public string GetCurrentValue()
    {
        if (ContentList.Count > 0)
        {
            return (string)ContentList.ElementAtIndex(currentIndex);
        }
        return string.Empty;
    }

    public void SetCurrentKey(int key)
    {
        // Unknown keys and an empty list leave the current selection unchanged.
        if (ContentList.Count > 0 && ContentList.ContainsKey(key))
        {
            currentValue = (string)ContentList[key];
            currentIndex = ContentList.IndexOf(key);
            if (TextField != null)
            {
                TextField.text = currentValue;
            }
        }
    }


    public void NextValue()
    {
        if (ContentList.Count > 0)
        {
            // Wraps forward: with three entries, index 2 goes back to 0.
            currentIndex++;
            if (currentIndex >= ContentList.Count)
            {
                currentIndex = 0;
            }
            currentValue = (string)ContentList.ElementAtIndex(currentIndex);
            if (TextField != null)
            {
                TextField.text = currentValue;
            }
        }
    }

    public void PrevValue()
    {
        if (ContentList.Count > 0)
        {
            // Wraps backward: with three entries, index 0 goes to 2.
            currentIndex--;
            if (currentIndex < 0)
            {
                currentIndex = ContentList.Count - 1;
            }
            currentValue = (string)ContentList.ElementAtIndex(currentIndex);
            if (TextField != null)
            {
                TextField.text = currentValue;
            }
        }
    }

    public void SetDefault()
    {
        if (ContentList.Count > 0)
        {
            currentIndex = 0;
            int key = ContentList.KeyAtIndex(currentIndex);
            currentValue = (string)ContentList[key];
            if (TextField != null)
            {
                TextField.text = currentValue;
            }
        }
    }
}


public class ClassCard : MonoBehaviour
{
    public Text ClassLabel;
    public Image ClassIcon;
    public Text Bonus1;
    public Text Bonus2;
    public Text Bonus1Desc;
    public Text Bonus2Desc;
    public Text Bonus3;
    public Image BonusIcon1;
    public Image BonusIcon2;
    public Image BonusIcon3;
    public Text PriceLabel;
    public Text ClassDesc;

    private ButtonState ButtonStates;
    private Image Background;
    public Transform HeroPlace;

    /// <summary>
    /// Select pushes this card's class to ClassWindow only on the first press; OnEnable clears the
    /// flag through Deselect.
    /// </summary>
    private bool selected;

    private SubClass CurrentClass;

    public ImageSwitcher EffectSwitcher;

    public int Index;

    public HeroProfile ProfileObject;


    public GameObject BonusPanel1;
    public GameObject BonusPanel2;
    public GameObject ParamPanel;

    /// <summary>
    /// ParamPanel y positions for one and two bonuses; for any other count the panel keeps its
    /// current position.
    /// </summary>
    private float PanelPos1 = -94f;
    private float PanelPos2 = -70f;

    private Vector3 HeroScale = new Vector3(0.7f, 0.7f, 1);

    // Use this for initialization
    void Start()
    {
    }

    // Use this for initialization
    public void OnEnable()
    {
        // Components are fetched again on each enable, and the card starts deselected.
        ButtonStates = GetComponent<ButtonState>();
        Background = GetComponent<Image>();
        Deselect();
    }

    public void Select()
    {
        if (!selected)
        {
            selected = true;
            ClassWindow.Instance.isSelected = true;
            // The class is stored on ClassWindow before Refresh and SelectCard run; UpdateWindow
            // is called on every press, even if the card was already selected.
            ClassWindow.Instance.SelectedClass = CurrentClass;
            ClassWindow.Instance.Refresh(GetHashCode());
            ClassWindow.Instance.SelectCard(Index);
        }

        ClassWindow.Instance.UpdateWindow();
    }

    public void Deselect()
    {
        selected = false;
    }

    public SubClass GetClass()
    {
        return CurrentClass;
    }

    public void SetClass(int basic, int classID)
    {
        // Only loads data; UpdateWindow must be called afterwards to display it.
        CurrentClass = BalanceController.Instance.getSubClass(basic, classID);
    }

    public void UpdateWindow()
    {
        if (CurrentClass != null)
        {
            // BasicClass is shifted to a zero-based state: a value of 2 gives state 1, and a value
            // of 1 gives state 0; values of zero or less leave the effect switcher unchanged.
            int basic = CurrentClass.BasicClass - 1;
            if (basic >= 0)
            {
                EffectSwitcher.SetState(basic);
            }

            ProfileObject.SetScale(HeroScale);
            ProfileObject.UpdateProfile(CurrentClass, Enums.ProfileType.Dynamic);
            
            // Set bonuses
            BonusEffect bonus1 = BalanceController.Instance.GetClassBonus(CurrentClass.ID);

            // The count decides which bonus panels are shown and where ParamPanel sits.
            int count = bonus1.GetCount();

            // Do pos fix
            if (count == 1)
            {
                Vector2 pos = ParamPanel.transform.localPosition;
                pos.y = PanelPos1;
                ParamPanel.transform.localPosition = pos;
            }
            if (count == 2)
            {
                Vector2 pos = ParamPanel.transform.localPosition;
                pos.y = PanelPos2;
                ParamPanel.transform.localPosition = pos;
            }

            if (count > 0)
            {
                StatNode node = bonus1.GetEffectAtIndex(0);
                // The effect value is shown as a percentage: 0.15 becomes "+15%".
                Bonus1.text = "+" + node.Value * 100 + "%";
                BasicStat stat = BalanceController.Instance.GetStat(node.ID);
                if (stat != null)
                {
                    // The stat's name is used as a text key for the localized description.
                    Bonus1Desc.text = TextController.Instance.getText(stat.Name);
                    Debug.Log("Key:" + stat.Name);
                    Debug.Log("Description:" + Bonus1Desc.text);
                }
                Sprite icon = Storage.Instance.GetStatIcon(node.ID);
                if (icon != null)
                {
                    BonusIcon1.sprite = icon;
                }
                BonusPanel1.SetActive(true);
            }
            else
            {
                BonusPanel1.SetActive(false);
            }

            if (count > 1)
            {
                StatNode node = bonus1.GetEffectAtIndex(1);
                Bonus2.text = "+" + node.Value * 100 + "%";
                BasicStat stat = BalanceController.Instance.GetStat(node.ID);
                if (stat != null)
                {
                    Bonus2Desc.text = TextController.Instance.getText(stat.Name);
                }
                Sprite icon = Storage.Instance.GetStatIcon(node.ID);
                if (icon != null)
                {
                    BonusIcon2.sprite = icon;
                }
                BonusPanel2.SetActive(true);
            }
            else
            {
                BonusPanel2.SetActive(false);
            }

            if (count > 2)
            {
                // The third bonus has only a value and an icon, with no description label.
                StatNode node = bonus1.GetEffectAtIndex(2);
                Bonus3.text = "+" + node.Value * 100 + "%";
                Sprite icon = Storage.Instance.GetStatIcon(node.ID);
                if (icon != null)
                {
                    BonusIcon3.sprite = icon;
                }
                BonusIcon3.gameObject.SetActive(true);
            }
            else
            {
                // With fewer than three bonuses, the text is cleared and the icon hidden.
                Bonus3.text = string.Empty;
                BonusIcon3.gameObject.SetActive(false);
            }


            string text = TextController.Instance.getText(CurrentClass.ClassName);
            ClassLabel.text = TextController.MakeEnter(text);
            PriceLabel.text = CurrentClass.Price.ToString(); ;

            // A found icon is resized to the sprite's native size; if none is found, the previous
            // sprite stays.
            Sprite skillicon = Storage.Instance.GetClassIcon(CurrentClass.ID);
            if (skillicon != null)
            {
                ClassIcon.sprite = skillicon;
                ClassIcon.SetNativeSize();
            }
        }
    }
}
