/*
 * Fills one league badge from the balance data of league Type: the icon at its native size, the
 * localized name with line breaks added and upper-cased, and the minimum rating. A negative rating
 * is shown as 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeagueMark : MonoBehaviour {
	public Image LeagueIcon;
	public Text LeagueName;
	public Text Reward;
	public int Type;

	public void UpdateInfo(){
		LeagueStat stat = BalanceController.Instance.GetLeague (Type);
		Sprite league_icon = Storage.Instance.GetLeagueIcon (Type);
		if (league_icon != null){
			LeagueIcon.sprite=league_icon;
			LeagueIcon.SetNativeSize();
		}
		string league_name = TextController.Instance.getText (stat.Name);
		league_name = TextController.MakeEnter (league_name);
		LeagueName.text = league_name.ToUpper ();

		int min_rating = stat.min_rating;
		if (min_rating<0) min_rating=0;
		Reward.text = min_rating.ToString ();
	}
}
