/*
 * Runs a horizontally scrolling strip of hero cards. Cards are pooled from a prefab and laid out
 * left to right, then refreshed every half second to show each one as chosen, unlocked or locked
 * from the player's heroes. Load must run once Player.Instance exists, because it builds the cards
 * and starts the repeating refresh. Team changes rebuild the cards and language changes refresh
 * them. A tap is resolved by raycasting under the mouse for a PressPanel, and a fast scroll
 * cancels the pending tap.
 */
using Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HeroPanel : MonoBehaviour
{
	private Vector2 LeftPosition = new Vector2(-337f, 0f);

	private int MinVisibleCards = 8;

	private float CardWidth = 134.3f;

	private float PressDelay = 0.2f;

	public static HeroPanel Instance;

	public ManagePanel ButtonPanel;

	public GameObject ScrollGroup;

	public ScrollRect ScrollArea;

	private Vector3 InitPosition;

	public GameObject CardPrefab;

	private int HeroCount;

	private int CardHeroCount;

	private float PressStartTime;

	private bool Loaded;

	private bool AllowPress;

	public Material ShineMaterial;

	public Material SimpleMaterial;

	public List<HeroCard> CardList = new List<HeroCard>();

	private int selectedCard;

	private Hero TempHero;

	private void Awake()
	{
		// Only the first instance registers the language handler; a later copy neither becomes
		// Instance nor subscribes.
		if (Instance == null)
		{
			Instance = this;
			ServerController.OnLanguageChange += UpdatePanel;
		}
	}

	public void SetActiveMode(bool value)
	{
		ScrollArea.gameObject.SetActive(value);
	}

	public void HideButtons(bool smooth)
	{
		ButtonPanel.HideButtons(smooth);
	}

	public void PressPanel()
	{
		// AllowPress is set on each mouse-down in Update and cleared by OnScroll when scroll
		// velocity exceeds the sensitivity, so a drag is not treated as a tap.
		if (!AllowPress || Interface.InterfaceMode != 0)
		{
			return;
		}
		GameObject selectedObject = GetSelectedObject();
		if (selectedObject == null)
		{
			return;
		}
		if (ManagePanel.Instance.ButtonsOpened)
		{
			// A second press on the card whose buttons are open closes them smoothly, while a
			// press on another card hides them at once and presses the new card.
			if (selectedCard != selectedObject.GetInstanceID())
			{
				HideButtons(false);
				PressHero();
			}
			else
			{
				HideButtons(true);
			}
		}
		else
		{
			HideButtons(false);
			PressHero();
		}
	}

	private GameObject GetSelectedObject()
	{
		PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
		pointerEventData.position = Input.mousePosition;
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(pointerEventData, results);
		// Returns the first hit carrying a PressPanel, in the order RaycastAll reports them.
		foreach (RaycastResult item in results)
		{
			if (item.gameObject.GetComponent<PressPanel>())
			{
				return item.gameObject;
			}
		}
		return null;
	}

	private void OnEnable()
	{
	}

	private void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			AllowPress = true;
			CardHeroCount = Player.Instance.GetActiveCardCount();
			Debug.Log("Card count" + CardHeroCount);
			Debug.Log("Card list count" + CardList.Count);
		}
	}

	private void PressHero()
	{
		PressStartTime = Time.realtimeSinceStartup;
		Debug.Log("Press Hero 0");
		GameObject selectedObject = GetSelectedObject();
		if (selectedObject != null)
		{
			selectedObject.GetComponent<PressPanel>().Press();
			// The instance ID is kept so PressPanel can tell a repeated press on the same card.
			selectedCard = selectedObject.GetInstanceID();
		}
	}

	private void Start()
	{
		InitPosition = ScrollGroup.transform.localPosition;
		ServerController.OnTeamChange += UpdateAll;
	}

	public void UpdateAll()
	{
		LoadCards();
		UpdatePanel();
	}

	public void Load()
	{
		Debug.Log("Load Hero Panel");
		if (Player.Instance != null)
		{
			Loaded = true;
			CancelInvoke("UpdatePanel");
			LoadCards();
			InvokeRepeating("UpdatePanel", 0f, 0.5f);
		}
	}

	private void LoadCards()
	{
		CardHeroCount = Player.Instance.GetActiveCardCount();
		// At least MinVisibleCards slots are laid out, so a player with 3 active cards still gets
		// 8 cards.
		if (CardHeroCount < MinVisibleCards)
		{
			CardHeroCount = MinVisibleCards;
		}
		Debug.Log("Card count" + CardHeroCount);
		Debug.Log("Card list count" + CardList.Count);
		Vector3 cardPosition = new Vector3(LeftPosition.x, LeftPosition.y, 0f);
		for (int i = 0; i < CardHeroCount; i++)
		{
			// Cards are only ever added; existing ones are reused and reactivated, and cards
			// beyond the current count from an earlier larger load stay as they were.
			if (i + 1 > CardList.Count)
			{
				GameObject cardObject = UnityEngine.Object.Instantiate(CardPrefab, cardPosition, Quaternion.identity);
				cardObject.transform.SetParent(ScrollGroup.transform);
				cardObject.transform.localPosition = cardPosition;
				cardObject.transform.localScale = Vector3.one;
				CardList.Add(cardObject.GetComponent<HeroCard>());
			}
			CardList[i].gameObject.SetActive(true);
			// Each card sits CardWidth to the right of the previous one: card 0 at x -337, card 1
			// at -202.7, card 2 at -68.4.
			cardPosition.x += CardWidth;
		}
		CardHeroCount = Player.Instance.GetActiveCardCount();
		if (CardHeroCount < MinVisibleCards)
		{
			CardHeroCount = MinVisibleCards;
		}
	}

	public void UpdatePanel()
	{
		int cardIndex = 0;
		int heroIndex = 0;
		if (Interface.InterfaceMode != 0 || Player.Instance == null)
		{
			return;
		}
		foreach (HeroCard card in CardList)
		{
			// heroIndex advances only when a card receives a hero, so a locked card does not use
			// up a hero.
			TempHero = Player.Instance.getHeroAtIndex(heroIndex);
			if (TempHero != null)
			{
				// card.Index is compared before it is reassigned below, so this check uses the
				// index stored by the previous refresh.
				if (TempHero.isChoosen)
				{
					card.SetHero(TempHero);
					card.SetState(HeroCard.CardState.Choosen);
					heroIndex++;
				}
				else if (card.Index + 1 > Player.Instance.FirstSlotsCount)
				{
					card.SetHero(TempHero);
					card.SetState(HeroCard.CardState.Unlocked);
					heroIndex++;
				}
				else
				{
					card.SetState(HeroCard.CardState.Locked);
				}
			}
			else
			{
				card.SetState(HeroCard.CardState.Locked);
			}
			card.Index = cardIndex;
			cardIndex++;
		}
		MainController.TrainingAvaliable = TrainingController.Instance.IsTrainingsAvaliable();
	}

	public void OnScroll(Vector2 dir)
	{
		// The dir argument is replaced by the ScrollRect's actual velocity.
		dir = ScrollArea.velocity;
		int activeCardCount = Player.Instance.GetActiveCardCount();
		float cardsWidth = CardWidth * activeCardCount;
		if (dir.magnitude > MainController.ScrollSencity)
		{
			AllowPress = false;
		}
		// With 6 or fewer active cards the strip is pinned at its starting position.
		if (activeCardCount > 6)
		{
			PressStartTime = Time.realtimeSinceStartup;
			if (dir.x > 0f)
			{
				if (ScrollGroup.transform.localPosition.x >= 0f)
				{
					ScrollArea.StopMovement();
					ScrollGroup.transform.localPosition = InitPosition;
				}
			}
			else if (dir.x < 0f && ScrollGroup.transform.localPosition.x + cardsWidth <= Interface.Instance.UIWidth)
			{
				// Once the strip's right end reaches UIWidth, the strip is placed so that its
				// right end sits exactly at UIWidth.
				ScrollArea.StopMovement();
				Vector3 localPosition = new Vector3(Interface.Instance.UIWidth - cardsWidth, InitPosition.y, InitPosition.z);
				ScrollGroup.transform.localPosition = localPosition;
			}
		}
		else
		{
			ScrollArea.StopMovement();
			ScrollGroup.transform.localPosition = InitPosition;
		}
	}
}
