using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// A scrolled list of cards made from CardPrefab, one for each element, placed from the first position
// by a fixed offset, down (vertical) or right (horizontal)
public class MemberList : MonoBehaviour {
	public GameObject CardPrefab;
	public ScrollRect SlideArea;
	public GameObject SlideObject;
	/// <summary>
	/// Load never removes cards. Cards past the shown count are hidden and reused later.
	/// </summary>
	public List<ListMember> CardList = new List<ListMember>();
	public Action<ListMember> OnSelect;

	private Vector3 FirstPosition;
	private float Offset;
	private int VisibleMembers;
	private bool Vertical = true;
	private bool AllowPress = true;
	private float BottomOffset;
	private float RightOffset;
	private int MemberCount;

	public void SetParametersVertical(Vector3 top, float offset, int visible) {
		FirstPosition = top;
		Offset = offset;
		VisibleMembers = visible;
		Vertical = true;
	}

	public void SetParametersHorizontal(Vector3 left, float offset, int visible) {
		FirstPosition = left;
		Offset = offset;
		VisibleMembers = visible;
		Vertical = false;
	}

	public void SetBottomOffset(float offset) {
		BottomOffset = offset;
	}

	public void SetRightOffset(float offset) {
		RightOffset = offset;
	}

	// Where the i-th card stands in the slide
	public Vector3 CardPosition(int i) {
		// With Offset 40, vertical card 2 stands 80 below the first position.
		return Vertical ? FirstPosition - new Vector3(0f, i * Offset, 0f) : FirstPosition + new Vector3(i * Offset, 0f, 0f);
	}

	// Shows count cards: makes the missing ones, hides the others, and draws them
	public void Load(int count) {
		MemberCount = count;
		// Only cards beyond CardList.Count are created and positioned. Existing cards keep their
		// positions.
		for (int i = CardList.Count; i < count; i++) {
			GameObject card = (GameObject)Instantiate(CardPrefab, Vector3.zero, Quaternion.identity);
			card.transform.SetParent(SlideObject.transform);
			card.transform.localScale = Vector3.one;
			card.transform.localPosition = CardPosition(i);
			CardList.Add(card.GetComponent<ListMember>());
		}
		for (int i = 0; i < CardList.Count; i++) {
			CardList[i].gameObject.SetActive(i < count);
		}
		UpdateCards(count);
	}

	// Draws the first count cards
	public virtual void UpdateCards(int count) {
		for (int i = 0; i < count && i < CardList.Count; i++) {
			// Index is set before UpdateInfo so each card draws the element at its own slot.
			CardList[i].Index = i;
			CardList[i].UpdateInfo();
		}
	}

	// The list was dragged: keeps the slide between its first and last card
	public void OnScroll(Vector2 dir, int count) {
		// A drag blocks the press that follows. OnPress then allows presses again.
		AllowPress = false;
		Vector3 pos = SlideObject.transform.localPosition;
		// With 12 cards, 8 visible, offset 40 and bottom offset 10, y is kept within 0..170.
		int hidden = Math.Max(0, count - VisibleMembers);
		if (Vertical) {
			pos.y = Mathf.Clamp(pos.y, 0f, hidden * Offset + BottomOffset);
		}
		else {
			// A horizontal slide moves left, so its limits are negative.
			pos.x = Mathf.Clamp(pos.x, -(hidden * Offset + RightOffset), 0f);
		}
		// Movement is stopped only after clamping, so inertia cannot carry the slide past the edge
		// again.
		if (pos != SlideObject.transform.localPosition) {
			SlideArea.StopMovement();
			SlideObject.transform.localPosition = pos;
		}
	}

	// A press on the list selects the card under the pointer
	public virtual void OnPress() {
		if (IsAllowPress()) {
			ListMember member = MainController.Instance.GetSelectedMember();
			if (member != null && CardList.Contains(member)) {
				Select(member);
			}
		}
		AllowPress = true;
	}

	public void Select(ListMember member) {
		ResetAll();
		member.MakeSelected();
		if (OnSelect != null) {
			OnSelect(member);
		}
	}

	public void ResetAll() {
		foreach (ListMember member in CardList) {
			member.Reset();
		}
	}

	public bool IsAllowPress() {
		return AllowPress;
	}

	public void SetAllowPress(bool value) {
		AllowPress = value;
	}

	// Position of the bottom of the last card
	public float GetBottomY() {
		// This uses the count given to the last Load.
		return FirstPosition.y - MemberCount * Offset - BottomOffset;
	}

	// How far the slide is moved
	public float GetShift() {
		return Vertical ? SlideObject.transform.localPosition.y : -SlideObject.transform.localPosition.x;
	}
}
