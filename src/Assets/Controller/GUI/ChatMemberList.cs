using UnityEngine;

// The list of chat messages: a member list whose cards can be removed one by one
public class ChatMemberList : MemberList {

	public void RemoveCard(int index) {
		if (index >= 0 && index < CardList.Count) {
			ListMember card = CardList[index];
			CardList.RemoveAt(index);
			Vector3 pos = card.transform.localPosition;
			for (int i = index; i < CardList.Count; i++) {
				Vector3 next = CardList[i].transform.localPosition;
				CardList[i].transform.localPosition = pos;
				pos = next;
			}
			Destroy(card.gameObject);
			Load(CardList.Count);
		}
	}
}
