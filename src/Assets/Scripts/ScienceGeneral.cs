/*
 * Runs the general science screen: up to four rows of upgrade cards built from balance data,
 * scrolled sideways one card width at a time, with a detail area and gold purchase for the
 * selected card. Each time the screen opens, SetParameters maps BranchObjects to IDs 1 and up,
 * once only. Load then instantiates any missing cards and restyles all of them, AnchorBranches
 * scrolls rows to their progress, and a card is chosen for UpdateWindow. Card presses and scroll
 * events arrive through OnPress and OnScroll with the row as argument. Server science updates
 * restyle the cards and redraw the detail area.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.EventSystems;

public class ScienceGeneral : MonoBehaviour {
	public static ScienceGeneral Instance;
	
	public Text SkillLabel;
	public Text BranchLabel;
	public Text SkillDescription;
	public Image SkillIcon;
	public Image SkillBack;
	public Text UpgradePrice;
	public GameObject UpgradeButton;

	public Color AvaliableColor;

	private Vector3 TopPosition;


	public Sprite ButtonOpen;
	public Sprite ButtonReady;
	public Sprite ButtonGrey;
	public Sprite SkillOpen;
	public Sprite SkillClosed;
	
	public Image GlowImage;
	public List<Text> TabNames = new List<Text>();
	/// <summary>
	/// Card width and row height in local units; card positions and scroll offsets are multiples of
	/// these.
	/// </summary>
	private float OffsetX = 95f;
	private float OffsetY = 81f;
	/// <summary>
	/// Number of cards a row shows at once; longer rows scroll.
	/// </summary>
	private int VisibleCount = 5;
	
	private Dictionary<int,ScienceBranch> BranchList = new Dictionary<int,ScienceBranch>();
	public List<GameObject> BranchObjects = new List<GameObject>();
	
	/// <summary>
	/// Maps a row ID to its card count, read from balance data before each build.
	/// </summary>
	private Dictionary<int,int> Dimension;
	public GameObject CardPrefab;
	private Vector2 ScrollSpeed = Vector2.zero;
	private float DefaultBottom;
	private float MaxBottom;
	
	private float DefaultX;
	private float MaxX ;
	private int member_count = 0;
	/// <summary>
	/// Time of the last slide step, used to allow at most one step per 0.2 seconds.
	/// </summary>
	private float LastSlide = 0f; 
	
	public UpgradeCard SelectedCard;
	private bool Initialized = false;
	private int MemberCount = 0;
	public Sprite CommonIcon;
	
	private ScienceBranch SelectedBranch;
	
	public bool FastLoading = false;
	private bool Loaded = false;

	/// <summary>
	/// Price of the selected card, cached by UpdateWindow and charged by Upgrade.
	/// </summary>
	private int UpgradeGold = 0;

	public GameObject LevelSection;
	public Text LevelLabel;

	void Awake(){
		if (Instance == null) {
			Instance = this;
		}
	}
	// Use this for initialization
	void Start () {
		// OnEnable sets Loaded. Because Unity runs OnEnable before Start, this block only runs
		// when OnEnable has not completed first.
		if (!Loaded) {
			Dimension = BalanceController.Instance.GeneralScienceSize;
			
			SetParameters();
			Load ();
			AnchorBranches();
			if (BranchList.ContainsKey(1)) {
				SelectedBranch = BranchList[1];
				int index = SelectedBranch.Progress;
				// When every upgrade is bought, Progress equals the card count, so the last card
				// is chosen instead. For example, 6 cards with progress 6 gives index 5.
				if (SelectedBranch.Progress >= SelectedBranch.CardList.Count) {
					index = SelectedBranch.Progress - 1;
				}
				SelectedCard = SelectedBranch.CardList[index];		
			}
			UpdateWindow();
			
			GlowImage.gameObject.SetActive(false);
		}
		ServerController.OnScienceUpdate += OnServerUpgrade;
	}

	void OnDestroy(){
		ServerController.OnScienceUpdate -= OnServerUpgrade;
	}

	public void OnServerUpgrade(){
		// The Unity null check catches a destroyed component whose handler is still called.
		if ((this != null) && (gameObject.activeInHierarchy)) {
			UpdateList ();		
			UpdateWindow ();
		}
	}
	
	void OnEnable(){
		Dimension = BalanceController.Instance.GeneralScienceSize;
		
		SetParameters ();
		Load ();
		AnchorBranches ();
		
		Debug.Log ("Branch List: " + BranchList.Count);
		if (BranchList.ContainsKey (1)) {
			SelectedBranch = BranchList [1];
			int index = SelectedBranch.Progress;
			
			if (SelectedBranch.Progress >= SelectedBranch.CardList.Count) {
				index = SelectedBranch.Progress - 1;
			}
			SelectedCard = SelectedBranch.CardList [index];
		}
		UpdateTabs ();
		UpdateWindow ();

		Loaded = true;
		GlowImage.gameObject.SetActive (false);
	}

	private void UpdateTabs(){
		// Assumes four balance branches and four tab labels, filled in order.
		for (int i = 1; i <= 4; i++) {
			GeneralScienceBranch branch = BalanceController.Instance.GetGeneralBranch(i);

			Text label = TabNames[i - 1];
			string branchName = TextController.Instance.getText(branch.Name).ToUpper();
			label.text = TextController.MakeEnter(branchName);

		}
	}
	
	private void UpdateWindow(){

		
		if (SelectedCard != null) {
			SkillIcon.sprite = SelectedCard.Icon.sprite;
			SkillIcon.gameObject.SetActive (true);
			SkillIcon.SetNativeSize ();
			
			if (SelectedCard.Active) {
				SkillBack.sprite = SkillOpen;		
			}
			else {
				SkillBack.sprite = SkillClosed;		
			}
			
			string skillName = TextController.Instance.getText(SelectedCard.CurrentUpgrade.Name);
			if (skillName != null) {
				SkillLabel.text = skillName;
				
				string skillDescription = TextController.Instance.getText (SelectedCard.CurrentUpgrade.Description);
				
				// Star marks become plus signs, and angle brackets become double quotes in the
				// shown text.
				skillDescription = skillDescription.Replace("*", "+");
				skillDescription = skillDescription.Replace("<","\"");
				skillDescription = skillDescription.Replace(">","\"");

				SkillDescription.text = skillDescription;
			}
			
			GeneralScienceBranch branch = BalanceController.Instance.GetGeneralBranch(SelectedCard.Branch);
			BranchLabel.text = TextController.Instance.getText(branch.Name).ToUpper();
			
			bool hasLevel = true;

			if(SelectedCard.CurrentUpgrade.ReqLevel > Player.Instance.Level){
				hasLevel = false;
			}
			
			// Only the next buyable card, one not yet active whose index equals the row's
			// progress, offers the upgrade button.
			if( !SelectedCard.Active && SelectedCard.Index == SelectedBranch.Progress){
				UpgradeButton.SetActive(true);
			}else{
				UpgradeButton.SetActive(false);
			}

			// A missing player level overrides the check above: the button is hidden and the
			// required level is shown.
			if(!hasLevel){
				LevelLabel.text = SelectedCard.CurrentUpgrade.ReqLevel.ToString();
				LevelSection.SetActive(true);
				UpgradeButton.SetActive(false);
			}else{
				LevelSection.SetActive(false);
				
			}

		}else{
			SkillIcon.gameObject.SetActive(false);
			UpgradeButton.SetActive(false);
			LevelSection.SetActive(false);
		}
		
		if (SelectedCard != null) {
			UpgradeGold = SelectedCard.CurrentUpgrade.Price;
			UpgradePrice.text = UpgradeGold.ToString();
		}
		else {
			UpgradePrice.text = string.Empty;
		}
	}
	
	/// <summary>
	/// Scrolls each row so its next card sits two slots from the left. For example, progress 4 with
	/// 10 cards gives CardNumber -2 and x -190. Rows with progress below 2, or with fewer than 3
	/// cards from the next one to the end, are left as they are.
	/// </summary>
	public void AnchorBranches(){  /* Restore position if it scrolled too far away. */
		int offset = 2;
		foreach(KeyValuePair<int,ScienceBranch> pair in BranchList){
			int progress = pair.Value.Progress;
			int dimension = Dimension[pair.Key];
			if( (progress - offset) >= 0 && (dimension - progress) >= 3 ){
				pair.Value.CardNumber = -(progress - offset);
				Vector3 pos = pair.Value.ScrollObject.transform.localPosition;
				float posX = pair.Value.CardNumber * OffsetX;
				pos.x = posX;
				pair.Value.ScrollObject.transform.localPosition = pos;
			}
		}
	}
	
	public void Slide(){          /* Applying slide effect when moving. */
		float time = 0.2f;
		// Stops the running tween on the row before starting a new one, so two moves never fight
		// over the position.
		if ((Time.time - LastSlide > 0.2f) && (SelectedBranch != null)) { /* 0.2f is minimum needed for one slide move. */
			LastSlide = Time.time;
			GameObject scrollObject = SelectedBranch.ScrollObject;
			
			Go.killAllTweensWithTarget (scrollObject);
			
			int dimension = Dimension[SelectedBranch.BranchID];
			// Dragging left moves one card forward, down to VisibleCount minus the count. With 8
			// cards that limit is -3, or x -285. Dragging right moves back toward 0.
			if ( SelectedBranch.ScrollArea.velocity.x < 0) {
				
				if( SelectedBranch.CardNumber > ( -dimension + VisibleCount ) ){
					SelectedBranch.CardNumber--;
					if(SelectedBranch.CardNumber <= (VisibleCount - dimension) ){
						SelectedBranch.CardNumber = VisibleCount - dimension;
					}
					Vector3 position = scrollObject.transform.localPosition;
					float posX =  SelectedBranch.CardNumber * OffsetX;

					position.x = posX;
					scrollObject.transform.localPositionTo(time,position);
				}
				
			}
			else if( SelectedBranch.ScrollArea.velocity.x > 0  ){
				if(SelectedBranch.CardNumber < 0){
					SelectedBranch.CardNumber++;
					if(SelectedBranch.CardNumber >= 0){
						SelectedBranch.CardNumber = 0;
					}
					Vector3 position = scrollObject.transform.localPosition;
					float posX =  SelectedBranch.CardNumber * OffsetX;
					position.x = posX;
					scrollObject.transform.localPositionTo(time,position);
				}
			}
		}
	}
	
	
	public void SetParameters(){ /* Post-Loading/Initializing */
		// Guarded because Dictionary.Add throws on a key that is already present, and this runs on
		// every enable.
		if (!Initialized) {
			int branch = 1;
			foreach (GameObject go in BranchObjects) {
				ScienceBranch scienceBranch = go.GetComponent<ScienceBranch>();
				scienceBranch.Init();
				
				BranchList.Add (branch, scienceBranch);
				branch++;
			}
			
			Initialized = true;
		}
	}   
	
	public void Load(){
		if (Initialized) {
			LoadList ();
			UpdateList ();
		}
	}
	
	public void OnPress(ScienceBranch CurrentBranch){
		SelectedBranch = CurrentBranch;
		GameObject pressObject = GetSelectedObject ();

		// The previous card is reset before the new one is pressed and given the glow. A press
		// that hits no card changes the row but keeps the old selection.
		if (pressObject != null) {
			if(SelectedCard!=null){
				SelectedCard.Reset();		
			}			
			SelectedCard = pressObject.GetComponent<UpgradeCard>();
			SelectedCard.Press();
			SelectedCard.ApplyGlow(GlowImage);
			UpdateWindow();
		}
	}

	private GameObject GetSelectedObject(){
		PointerEventData ped = new PointerEventData(EventSystem.current);
		ped.position = Input.mousePosition;
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(ped, results);
		
		// Returns the first hit in RaycastAll's order that carries an UpgradeCard, or null.
		foreach (var raycastObject in results) {
			UpgradeCard card = raycastObject.gameObject.GetComponent<UpgradeCard> ();
			if (card) {
				return raycastObject.gameObject;
			}
		}
		return null;
	}
	
	private void HorizontalScroll(){
		ScrollRect scroller = SelectedBranch.ScrollArea;
		GameObject scrollObject = SelectedBranch.ScrollObject;
		Vector2 moveSpeed = scroller.velocity;
		// Records the drag velocity, then leaves the stepping to Slide.
		ScrollSpeed = moveSpeed;
		
		int dimension = Dimension[SelectedBranch.BranchID];
		float maximumOffset = OffsetX * dimension;
		Slide ();
		
	}
	
	
	public void OnScroll(ScienceBranch CurrentBranch){
		SelectedBranch = CurrentBranch;
		int dimension = Dimension[SelectedBranch.BranchID];
		
		// Rows that fit on screen never scroll and are snapped back to their start.
		if ( dimension <= VisibleCount) {
			SelectedBranch.Reset();
		}
		else {  /* Horizontal card scroll */
			HorizontalScroll();
		}
	}
	
	private void LoadList(){
		Vector3 CardPosition;
		
		// Assumes BranchList keys run from 1 up to its count, as SetParameters builds them.
		for (int branchID = 1; branchID <= BranchList.Count; branchID++) {
			ScienceBranch tempBranch = BranchList [branchID];
			GeneralScienceBranch branch = BalanceController.Instance.GetGeneralBranch(branchID);
			tempBranch.Progress = branch.Progress;
			tempBranch.BranchID = branchID;
			
			CardPosition = ScienceBranch.TopPosition;
			
			for (int k = 0; k < branch.GetCount(); k++) {
				// Only card indices beyond those already built are instantiated, so reopening the
				// screen adds no duplicates. The position advances for every index, so card k sits
				// at TopPosition.x plus k times 95.
				if (k + 1 > tempBranch.CardList.Count) {
					GeneralUpgrade skill = branch.GetUpgradeByIndex(k);
					GameObject cardPrefab = ScienceController.Instance.getUpgradeCard(skill.ID);
					GameObject tempCard = (GameObject)GameObject.Instantiate (cardPrefab, CardPosition, Quaternion.identity);
					tempCard.transform.SetParent (tempBranch.ScrollObject.transform);
					tempCard.transform.localScale = Vector3.one;
					tempCard.transform.localPosition = CardPosition;
					
					
					UpgradeCard cardBlock = tempCard.GetComponent<UpgradeCard> ();
					cardBlock.CurrentUpgrade = skill;
					tempBranch.AddCard (cardBlock);
				}
				CardPosition.x += OffsetX;
			}
		}
	}
	
	public void UpdateCards(){ /* Branch is widening */
		int branch = 0;
		for (int i = 1; i <= BranchList.Count; i++) {
			ScienceBranch blockItem = BranchList [i];
			int dimension = Dimension[blockItem.BranchID];
			int k = 0;
			// Cards get falling sibling indices from the count down, so earlier cards are drawn
			// above later ones.
			int LastSibling = dimension;
			
			foreach (UpgradeCard card in blockItem.CardList) {
				if ( k < dimension ) {
					card.SetData(i,k);
					card.transform.SetSiblingIndex(LastSibling);
					// Cards below the progress are bought, cards above it are locked, and the card
					// at the progress is marked as next. The last card gets type 1, and every
					// other card gets type 0.
					if (k < blockItem.Progress) {
						card.SetActive(true);
					}
					else if (k > blockItem.Progress ) {
						card.SetActive(false);
					}
					else {
						card.SetNext();
					}
					if((k+1) == dimension){
						card.SetType(1);
					}else{
						card.SetType(0);
					}
				}
				k++;
				LastSibling--;
			}
			// The first card is set to the top position again after the others have been moved.
			blockItem.CardList[0].transform.SetSiblingIndex(dimension);
			branch++;
		}
	}
	
	public void DisableGlow(){
		GlowImage.gameObject.SetActive(false);
	}
	
	public void Close(){
		Interface.Instance.CloseScienceGeneral ();
	}
	
	public void Upgrade(){
		if (SelectedCard != null) {
			Debug.Log ("Upgrade" + SelectedCard.UpgradeIconID);
			if (SelectedBranch != null) {
				if (Player.Instance.Level >= SelectedCard.CurrentUpgrade.ReqLevel) {
					if (SelectedCard.Index == SelectedBranch.Progress) {
						if (Player.Instance.Gold >= UpgradeGold) {
							// Gold is spent locally before the server call. UpgradeScience also
							// raises the row progress locally, ahead of the server update.
							Player.Instance.SpendGold (UpgradeGold);
							UpgradeScience (SelectedBranch, SelectedCard.CurrentUpgrade.ID);
							SelectedCard.Reset ();
						} else {
							Debug.Log ("Not Enoght Gold");		
						}
					}
				}
				else {
					Debug.Log ("Not Enought Level. Need: " + SelectedCard.CurrentUpgrade.ReqLevel);
				}
			}
		}
	}
	
	public void UpgradeScience(ScienceBranch branch, int upgrade_id){
		branch.Progress ++;
		ServerController.Instance.UpgradeGeneralScience (upgrade_id);
	}
	
	public float GetBottomY(){
		// Four row heights of 81 below TopPosition.y.
		float visibleHeight = TopPosition.y - 4 * OffsetY;
		return visibleHeight; 
	}
	
	public float GetShift(int branch){
		// Rows outside 1 to 4 report no shift.
		if (branch >= 1 && branch <= 4) {
			GameObject scrollObject = BranchList[branch].ScrollObject;
			return scrollObject.transform.localPosition.y;
		}
		return 0;
	}

	private void UpdateList(){
		UpdateCards();
		if (SelectedBranch != null) { 
			int dimension = Dimension[SelectedBranch.BranchID];
			member_count = dimension;
			// Computes the leftmost scroll x of the selected row. For example, 8 cards leave 3
			// extra, and MaxX is DefaultX minus 285.
			int extraCards = member_count - VisibleCount;
			if (extraCards < 0) {
				extraCards = 0;
			}
			DefaultX = TopPosition.x;
			MaxX = DefaultX - (extraCards) * OffsetX;
		}
	}	
}
