/*
 * Shows one battle hero's health and class icon: SetHero stores the hero, Start copies the sprite
 * and position of the matching class icon from BattleInterface, and UpdateInfo pushes the hero's
 * health fraction into HPBar.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleProfile:MonoBehaviour {
    public ColorBar HPBar;
    HeroAI CurrentHero;
    public Image Icon;
    private BattleIcon HeroIcon;

    public void SetHero(HeroAI hero) {
        CurrentHero = hero;
    }

    public void UpdateInfo() {
        if (HPBar != null && CurrentHero != null) {
            float progress = CurrentHero.GetHealthPercents();
            HPBar.SetProgress(progress);
        }
    }

    /// <summary>
    /// SetHero must run before Start, because Start reads CurrentHero without a null check.
    /// </summary>
    void Start() {
        Hero h = CurrentHero.GetHeroProfile();
        HeroIcon = BattleInterface.Instance.GetHeroIcon(h.BasicClass);

        if (HeroIcon != null) {
            Icon.sprite = HeroIcon.GetComponent<Image>().sprite;
            Icon.SetNativeSize();
            this.Icon.transform.localPosition = this.HeroIcon.transform.localPosition;
        }
    }
	
}
