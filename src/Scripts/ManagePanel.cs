using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// The buttons shown over the selected hero card of the hero panel: which of them show follows the
// hero's state, and a press on one calls that card's method and hides the buttons
public class ManagePanel : MonoBehaviour {
	public enum ButtonState { NormalLevel, ClassLevel, RarityLevel, MaxLevel, NotInTeam }

	public static ManagePanel Instance;
	public bool ButtonsOpened;

	public GameObject Buttons;
	public Button LevelButton;
	public Button ClassButton;
	public Button RarityButton;
	public Button MaxLevelButton;
	public Button TrainButton;
	public Button FromTeamButton;
	public Button ToTeamButton;
	public Canvas Layer;

	private int DefaultOrder;

	void Awake() {
		if (Instance == null) {
			Instance = this;
			DefaultOrder = Layer.sortingOrder;
		}
	}

	// The hero panel hides while a window is open: its buttons close
	void OnDisable() {
		HideButtons(false);
	}

	public void ShowButtons(ButtonState state, HeroCard card) {
		bool inTeam = state != ButtonState.NotInTeam;
		SetButton(LevelButton, state == ButtonState.NormalLevel, card.OpenHeroWindow);
		SetButton(ClassButton, state == ButtonState.ClassLevel, card.OpenClassWindow);
		SetButton(RarityButton, state == ButtonState.RarityLevel, card.OpenHeroWindow);
		SetButton(MaxLevelButton, state == ButtonState.MaxLevel, card.OpenHeroWindow);
		SetButton(TrainButton, inTeam, card.OpenTraining);
		SetButton(FromTeamButton, inTeam, card.FromTeam);
		SetButton(ToTeamButton, !inTeam, card.ToTeam);

		Go.killAllTweensWithTarget(Buttons.transform);
		Buttons.transform.position = card.transform.position;
		Buttons.transform.localScale = Vector3.one;
		Buttons.SetActive(true);
		ButtonsOpened = true;
	}

	private void SetButton(Button button, bool shown, UnityAction press) {
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(press);
		button.onClick.AddListener(() => HideButtons(true));
		button.gameObject.SetActive(shown);
	}

	public void HideButtons(bool smooth) {
		ButtonsOpened = false;
		if (smooth && Buttons.activeSelf) {
			GoTween hide = Go.to(Buttons.transform, 0.15f, new GoTweenConfig().scale(Vector3.zero, false));
			hide.setOnCompleteHandler(t => Buttons.SetActive(ButtonsOpened));
		}
		else {
			Buttons.SetActive(false);
		}
	}

	// The tutorial shows the buttons over its own layer while it asks for them
	public void ToFrontLayer() {
		Layer.sortingOrder = TutorialController.Instance.TutorialCanvas.sortingOrder + 1;
	}

	public void ToDefaultLayer() {
		Layer.sortingOrder = DefaultOrder;
	}
}
