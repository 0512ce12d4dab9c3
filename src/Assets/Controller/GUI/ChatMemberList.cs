// The list of chat messages: a member list whose cards can be removed one by one
public class ChatMemberList : MemberList {

	public void RemoveCard(int index) {
		if (index >= 0 && index < CardList.Count) {
			ListMember card = CardList[index];
			// Later cards move up one slot. Load then redraws them with their new indices.
			CardList.RemoveAt(index);
			for (int i = index; i < CardList.Count; i++)
				CardList[i].transform.localPosition = CardPosition(i);
			Destroy(card.gameObject);
			Load(CardList.Count);
		}
	}
}
