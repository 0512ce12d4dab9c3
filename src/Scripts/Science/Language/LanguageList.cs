/*
 * Vertical list of language cards, sized by Storage's language count and rebuilt on start and on
 * each enable. Choosing a card passes its code and name to SettingWindow.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageList : MemberList {

	private ListMember LastMember;

	private Vector3 Top = new Vector3(0f, 58.9f, 0);
	private float CardOffset = 20;
	private int VisibleMembers = 12;
	private bool AllowSelect = true;

	void Start () {
		OnSelect += OnMemberSelect;
		SetParametersVertical(Top, CardOffset, VisibleMembers);
		UpdateList();
	}

	void OnEnable () {
		UpdateList();
	}

	public void OnScroll (Vector2 dir) {
		OnScroll(dir, Storage.Instance.GetLanguageCount());
		AllowSelect = false;
	}

	private void UpdateList () {
		int membersCount = Storage.Instance.GetLanguageCount();
		Load(membersCount);
	}

	/// <summary>
	/// A scroll clears AllowSelect, so the first selection after a scroll is ignored; that
	/// selection then sets the flag back to true.
	/// </summary>
	public void OnMemberSelect (ListMember member) {
		if (AllowSelect) {
			LanguageCard lang = (LanguageCard)member;
			SettingWindow.Instance.SetLanguage(lang.Code, lang.CurrentCountry);
		}
		AllowSelect = true;
	}
}
