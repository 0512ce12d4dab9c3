// A drop-down list of texts: its owner gives the number of lines and takes the pressed card
public class TextList : MemberList {
	public delegate int GetMemberCount();
	public delegate void OnMemberPress(object member);

	public GetMemberCount getMemberCount;
	public OnMemberPress onMemberPress;

	void Awake() {
		OnSelect += PressMember;
	}

	void OnEnable() {
		if (getMemberCount != null) {
			Load(getMemberCount());
		}
	}

	private void PressMember(ListMember member) {
		if (onMemberPress != null) {
			onMemberPress(member);
		}
	}
}
