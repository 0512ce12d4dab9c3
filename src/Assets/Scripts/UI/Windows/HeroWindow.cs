/*
 * Detail view for Interface.Instance.SelectedHero. UpdateWindow refreshes the stats, rarity, class
 * names and animated profile. It also shows one of three actions: choosing a subclass, buying a
 * level at the shown price, or raising rarity. UpdateWindow re-runs on enable, on
 * MainController.OnProfileChanged, after Next or Prev change the selection, and after a level is
 * bought. Navigation actions close this window through Interface before opening the next one.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroWindow : MonoBehaviour {
    Vector3 HeroScale=new Vector3(0.8f,0.8f,1);
    public GameObject LevelButton;
	public GameObject ClassButton;
	public GameObject RarityButton;

	public Text LevelLabel;
    public Text NameLabel1;
    public Text BasicLabel;
    public Text ClassLabel;
    public Text RarityLabel;
    public Text MightLabel;
    public Text AgilLabel;
    public Text IntLabel;
    public Text Speedlabel;
	public Text HpLabel;
	public Text ATKLabel;

	public Text LevelCost;
    public Text MaxRarityLabel;
    public Text NormalRarityLabel;

    public Hero CurrentHero;

    public HeroProfile ProfileObject;
	public ImageSwitcher EffectSwitcher;
	// Use this for initialization
    void Start() {
        // The static event is subscribed here and removed in OnDestroy, so a destroyed window is
        // not called back. It still fires while the window is inactive, which the guard in
        // UpdateWindow handles.
        MainController.OnProfileChanged += UpdateWindow;
    }

    void OnDestroy() {
        MainController.OnProfileChanged -= UpdateWindow;
    }

    // Update is called once per frame
    void Update() {

    }

    void OnEnable() {
        // Hero parameters are recalculated before UpdateWindow reads the stats.
        Player.Instance.UpdateHeroParameters();
        UpdateWindow();
    }

    public void UpdateWindow() {
        Debug.Log("Update Window");
        CurrentHero = Interface.Instance.SelectedHero;
        // Skips the refresh when this component is destroyed or hidden, or when no hero is
        // selected.
        if (this != null && gameObject.activeInHierarchy && CurrentHero != null) {
            // BasicClass is 1-based, so class 1 selects effect state 0.
            int class_type = CurrentHero.BasicClass - 1;
            EffectSwitcher.SetState(class_type);
            ProfileObject.SetScale(HeroScale);
            ProfileObject.UpdateProfile(CurrentHero.BasicClass, CurrentHero.HeroSubClass,Enums.ProfileType.Dynamic);
            LevelLabel.text = CurrentHero.Level + "";
            NameLabel1.text = CurrentHero.FullName.ToUpper();

            MightLabel.text = CurrentHero.Strength.ToString();
            AgilLabel.text = CurrentHero.Agility.ToString();
            IntLabel.text = CurrentHero.Intellect.ToString();
            Speedlabel.text = CurrentHero.Speed.ToString();
            HpLabel.text = CurrentHero.Health.ToString();
            ATKLabel.text = CurrentHero.AttackPower.ToString();
            
            RarityLabel.text = TextController.Instance.getRarityText(CurrentHero.RareLevel).ToUpper();
            RarityLabel.color = Interface.Instance.GetColor(CurrentHero.RareLevel);

            SubClass sub = BalanceController.Instance.getSubClass(CurrentHero.BasicClass, CurrentHero.HeroSubClass);
            Debug.Log("Subclass:"+CurrentHero.HeroSubClass);
            string baseClass=TextController.Instance.getText(sub.BasicName);
            BasicLabel.text =baseClass.ToUpper();
            string heroClass=TextController.Instance.getText(sub.ClassName);
            ClassLabel.text =heroClass.ToUpper();
            // The subclass button takes priority. Otherwise, when HasRarityToUpgrade(Level) is
            // true, only the level button shows; in the remaining case only the rarity button
            // shows, with the max or normal rarity label.
            if (CurrentHero.IsNeedSubclass()) {
                ClassButton.SetActive(true);
                LevelButton.SetActive(false);
                RarityButton.SetActive(false);
            } else if(CurrentHero.HasRarityToUpgrade(CurrentHero.Level)){
									
                ClassButton.SetActive(false);
                RarityButton.SetActive(false);
                LevelButton.SetActive(true);
                // The price is for the next level: a level 4 hero is priced with
                // GetLevelPrice(class, 5). LevelUp recomputes the same value.
                int levelup_price = BalanceController.Instance.GetLevelPrice(CurrentHero.BasicClass, CurrentHero.Level + 1);
				LevelCost.text=levelup_price.ToString();
            } else {

                ClassButton.SetActive(false);
                LevelButton.SetActive(false);
                if (!CurrentHero.RarityStats.MaxRarity) {
                    RareBonus rarity = CurrentHero.GetNextRarity();
                    NormalRarityLabel.gameObject.SetActive(true);
                    MaxRarityLabel.gameObject.SetActive(false);
                } else {
                    MaxRarityLabel.gameObject.SetActive(true);
                    NormalRarityLabel.gameObject.SetActive(false);
                }
					       RarityButton.SetActive(true);

            }
        }
    }

    public void ToSubclass() {
        Interface.Instance.CloseHeroWindow();
        Interface.Instance.OpenClassWindow();
    }

    public void CloseWindow() {
        Interface.Instance.CloseHeroWindow();
    }
    public void OpenTraining() {
        Interface.Instance.CloseHeroWindow();
        Interface.Instance.showTrainingWindow(CurrentHero);
    }
    /// <summary>
    /// When getNextHero or getPrevHero returns null, the selection and the window stay unchanged.
    /// </summary>
    public void Next() {
        Hero NextHero = Player.Instance.getNextHero(CurrentHero);
        if (NextHero != null) {
            Interface.Instance.SelectedHero=NextHero;
            UpdateWindow();
        }
    }

    public void Prev() {
        Hero NextHero = Player.Instance.getPrevHero(CurrentHero);
        if (NextHero != null) {
            Interface.Instance.SelectedHero=NextHero;
            UpdateWindow();
        }
    }

	/// <summary>
	/// With enough gold, the level is bought and the window refreshed. Otherwise the shortfall is
	/// shown: a price of 300 with 120 gold reports 180.
	/// </summary>
	public void LevelUp(){
		int levelup_price = BalanceController.Instance.GetLevelPrice(CurrentHero.BasicClass, CurrentHero.Level + 1);
		if(levelup_price<=Player.Instance.Gold){
			CurrentHero.BuyLevel();

			UpdateWindow();
		}
		else{
			int need_gold = levelup_price - Player.Instance.Gold;
			Interface.Instance.ShowNeedResource(need_gold, ResourceType.Gold);
		}
		
	}
	
	/// <summary>
	/// Does nothing when there is no next rarity. Otherwise it fills message window 7 with the
	/// hero, a Russian-language text naming the localized rarity and its MaxLevel, and the price,
	/// then shows it.
	/// </summary>
	public void RarityUp(){

        RareBonus rarity = CurrentHero.GetNextRarity();
        if (rarity != null) {
            UpRarityMessage win = (UpRarityMessage)Interface.Instance.GetMessageWindow(7);
            string name = TextController.Instance.getText(rarity.RarityName);
            string message = "Повышение редкости до " + name + " позволит вам улучшать героя до " + rarity.MaxLevel + " уровня";
            win.SetInfo(CurrentHero, message, rarity.Price);
            Interface.Instance.ShowMessageWindow(win);
        }
	}

}
