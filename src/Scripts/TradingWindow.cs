/*
 * Trades gold for crystals or crystals for gold during an exchange game event. OnEnable takes the
 * current event and defaults to buying crystals with gold. RefreshValues caps the slider by both
 * the event's limit and the player's funds. OnSliderChange turns the slider position into the
 * amounts shown. PressExchange sends the trade to the server. When the server reports an event
 * finishing, the values are refreshed, and the window closes if the exchange event is performed.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using DarkTonic.MasterAudio;


public class TradingWindow : MonoBehaviour {


	public GameObject GoldButton;
	public GameObject CrystalButton;

	public Slider ExchangeSlider;
	public Slider ResultSlider;

	public Text CurrentValue;
	public Text ResultLabel;

	public Text SourceMin;
	public Text SourceMax;

	public Text ResultMin;
	public Text ResultMax;

	public Text MessageLabel;

	public Image ResultImage;

	public Sprite GoldIcon;
	public Sprite CrystalIcon;

	/// <summary>
	/// Buying costs 1000 gold per crystal, and selling gives 300 gold per crystal.
	/// </summary>
	float GoldToCrystalRate = 1000;
	float CrystalToGoldRate = 300;

	int ExchangeValue = 0;
	int ResultValue = 0;

	/// <summary>
	/// The mode stays 0 until SelectGold or SelectCrystals runs; OnEnable always picks 1.
	/// </summary>
	int ExchangeType = 0;					// 1 - gold ToCrystals, 2 - Crystal to Gold

	GameEvent CurrentEvent;

	// Use this for initialization
	void Start () 
	{
        // These handlers are added in Start and removed in OnDestroy, so they stay attached while
        // the window is disabled.
        ServerController.OnEventFinish += RefreshValues;
        ServerController.OnEventFinish += CheckFinish;
	}

	void OnDestroy()
	{
		ServerController.OnEventFinish -= RefreshValues;
		ServerController.OnEventFinish -= CheckFinish;
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}


	public void CheckFinish()
	{
		// The window closes only when the current event is an Exchange event marked Performed.
		if(CurrentEvent != null && CurrentEvent.GetEventType() == TypeOfEvent.Exchange && CurrentEvent.Performed)
		{
			CloseWindow();
		}
	}

	public void OnEnable()
	{
		CurrentEvent = MainController.CurrentEvent;
		SelectGold();
	}

	public void OnSliderChange()
	{

		// In both modes the slider counts crystals.
		ExchangeValue = (int)ExchangeSlider.value;

		int ResultValue = 0;

		if(ExchangeType == 1)
		{
			// In gold-to-crystals mode, slider 3 gives 3 crystals at a cost of 3000 gold; in the
			// other mode, slider 3 sells 3 crystals for 900 gold.
			ResultValue = ExchangeValue;

			int PriceNeeded = (int)(ResultValue * GoldToCrystalRate);
			CurrentValue.text = PriceNeeded.ToString();
		}
		else
		{

			ResultValue = (int)(ExchangeValue * CrystalToGoldRate);	
			CurrentValue.text = ExchangeValue.ToString();
		}

		ResultLabel.text = ResultValue.ToString();
		ResultSlider.value = ResultValue;


		// The local variable shadows the field, so the result is copied into the field only here.
		this.ResultValue = ResultValue;
			
	}

	public void CloseWindow()
	{		
		Interface.Instance.CloseTradeWindow();
	}

	public void SelectGold()
	{
		ExchangeType = 1;

		GoldButton.GetComponent<TradeButton>().SetSelected(true);
		CrystalButton.GetComponent<TradeButton>().SetSelected(false);

		ResultImage.sprite = CrystalIcon;
		ResultImage.SetNativeSize();

		RefreshValues();
	}

	public void SelectCrystals()
	{
		ExchangeType = 2;

		GoldButton.GetComponent<TradeButton>().SetSelected(false);
		CrystalButton.GetComponent<TradeButton>().SetSelected(true);

		ResultImage.sprite = GoldIcon;
		ResultImage.SetNativeSize();

		RefreshValues();
	}

	public void RefreshValues()
	{
		if(CurrentEvent != null)
		{
			int MaxSourse = 1;
			int MinSourse = 0;
			int MaxResult = 0;
			// Switching mode or finishing an event resets both sliders to 0.
			ExchangeSlider.value = 0;
			ResultSlider.value = 0;


			if(ExchangeType == 1)					// Golds To Crystals
			{
				MaxSourse = CurrentEvent.ExchangeLimit;

				// For example, 2500 gold at 1000 per crystal allows 2 crystals; with an event
				// limit of 5 the slider maximum is 2, SourceMax shows 2000, and ResultMax still
				// shows the event limit of 5.
				int GoldMaxCrystals = (int)(Player.Instance.Gold / GoldToCrystalRate);

				if(GoldMaxCrystals < CurrentEvent.ExchangeLimit)
					MaxSourse = GoldMaxCrystals;
				else
                    MaxSourse = CurrentEvent.ExchangeLimit;

				MaxResult = CurrentEvent.ExchangeLimit;

				int PriceNeeded = (int)(MaxSourse * GoldToCrystalRate);
				SourceMax.text = PriceNeeded.ToString();

                // The "<x>" placeholder in the message template is replaced by the current rate.
                string format = "Можете купить 1 кристалл за <x> золота";
                format = format.Replace("<x>", GoldToCrystalRate.ToString());

				MessageLabel.text = format;
			}
			else if(ExchangeType == 2)												// Crystals to Gold
			{
				MaxSourse = CurrentEvent.ExchangeLimit;

				int PlayerMaxCrystals = Player.Instance.Crystals;

				// When selling, the cap is the smaller of the event limit and the player's
				// crystals, and the result maximum is that cap times 300.
				if(PlayerMaxCrystals < MaxSourse)
					MaxSourse = PlayerMaxCrystals;

				MaxResult = (int)(MaxSourse * CrystalToGoldRate);

				SourceMax.text = MaxSourse.ToString();

                string format = "Можете продать 1 кристалл за <x> золота";
                format = format.Replace("<x>", CrystalToGoldRate.ToString());

                MessageLabel.text = format;
            }

			ExchangeSlider.maxValue = MaxSourse;
			ResultSlider.maxValue = MaxResult;

			SourceMin.text = MinSourse.ToString();
			ResultMin.text = MinSourse.ToString();

			ResultMax.text = MaxResult.ToString();
		}
	}

	public void PressExchange()
	{
		if(ExchangeValue > 0)
		{
			if(CurrentEvent != null)
			{
				if(ExchangeType == 1)
				{
					// Buying sends the gold amount to pay, while selling sends the number of
					// crystals.
					int PriceNeeded = (int)(ExchangeValue * GoldToCrystalRate);
					ServerController.Instance.ExchangeGoldToCrystals(CurrentEvent.DynamicID, PriceNeeded);
				}
				else if(ExchangeType == 2)
				{
					ServerController.Instance.ExchangeCrystalsToGold(CurrentEvent.DynamicID, ExchangeValue);
				}
			}
		}
		else
		{
			Debug.Log("Need More Resources");
		}
	}



}
