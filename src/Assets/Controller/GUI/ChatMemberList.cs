// The list of chat messages: a member list whose cards can be removed one by one
public class ChatMemberList : MemberList {

	public void RemoveCard(int index) {
		if (index >= 0 && index < CardList.Count) {
			ListMember card = CardList[index];
			CardList.RemoveAt(index);
			Destroy(card.gameObject);
			UpdateCards(CardList.Count);
		}
	}
}
