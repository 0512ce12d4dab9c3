using UnityEngine.UI;

// A line of the clan type list: the join type at its index (0 is "all")
public class TypeCard : ListMember {
	public JoinType Type;
	public Text Label;

	public override void UpdateInfo() {
		Type = (JoinType)Index;
		Label.text = Index == 0 ? "ALL" : ClanController.Instance.GetTypeText(Type);
	}
}
