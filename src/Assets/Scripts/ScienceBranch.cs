/*
 * Holds one horizontal row of upgrade cards: its ID, how many upgrades are bought, and a scroll
 * step counter that ScienceGeneral moves and resets. Init must run before Reset, because Reset
 * returns the scroll content to the position that Init captured.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScienceBranch : MonoBehaviour {
	public static Vector3 TopPosition = new Vector3(72.5f,-32.5f,0);
	public int BranchID; /* This is not IDs of Cards! 1-4 values. */
	private int progress;
	/// <summary>
	/// Scroll step, 0 or negative; ScienceGeneral multiplies it by the card width to get the
	/// content's x position.
	/// </summary>
	public int CardNumber;
	public GameObject ScrollObject;
	private Vector3 InitPos;
	public ScrollRect ScrollArea;
	
	public List<UpgradeCard> CardList = new List<UpgradeCard>();
	
	public void Init(){
		InitPos = ScrollObject.transform.localPosition;
	}

	public void AddCard(UpgradeCard card){
		CardList.Add (card);
	}

	public void Reset(){
		ScrollArea.StopMovement ();
		ScrollObject.transform.localPosition = InitPos;
	}

	/// <summary>
	/// Count of upgrades bought in this row, which is also the index of the next card to buy.
	/// </summary>
	public int Progress{get{ return progress;}set{progress = value;}}
}
