/*
 * Fills one post-battle row from a BattleStatistic: damage, an efficiency bar, the hero's name and
 * a mini icon for the hero's basic class.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReportCard : MonoBehaviour
{
    public Text HeroName;
    public Text DamageLabel;
    public ColorBar HealthBar;
    public Image HeroIcon;


    public void SetInfo(BattleStatistic info)
    {
        this.DamageLabel.text = string.Empty + info.Damage;
        this.HealthBar.SetProgress(info.Efficiency);

        // A hero with no FullName is shown by the localized name of its basic class instead.
        if (info.hero.FullName == null)
        {
            string base_class = info.hero.GetBasicClass().Name;
            HeroName.text = TextController.Instance.getText(base_class);
        }
        else
        {
            HeroName.text = info.hero.FullName;
        }
        

        BattleIcon iconPrefab =
            Storage.Instance.GetHeroMiniIcon(info.hero.BasicClass);

        this.HeroIcon.sprite =
            iconPrefab.GetComponent<Image>().sprite;
    }
}
