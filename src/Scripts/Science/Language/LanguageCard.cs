/*
 * Shows one language row in a list, turning its zero-based list Index into a one-based language
 * Code.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageCard : ListMember {

	public Text Name;
	public int Code;
	public string CurrentCountry;

	public override void UpdateInfo() {
		Code = Index + 1;
		CurrentCountry = TextController.Instance.GetLanguageName(Code);
		Name.text = CurrentCountry.ToUpper();
	}
}
