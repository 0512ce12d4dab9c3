using UnityEngine;
using UnityEngine.UI;

// A card of a MemberList: shows the list's element at Index
public class ListMember : MonoBehaviour {
	public Image BackImage;
	public int Index;

	// Draws the element at Index
	public virtual void UpdateInfo() { }

	public virtual void SetType(int type) { }

	public virtual void MakeSelected() { }

	public virtual void MakeReset() { }

	public void Reset() {
		MakeReset();
	}

	// A press on the card selects it in its list
	public void Press() {
		MemberList list = GetComponentInParent<MemberList>();
		if (list != null) {
			list.Select(this);
		}
		else {
			MakeSelected();
		}
	}
}
