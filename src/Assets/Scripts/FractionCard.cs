/*
 * Shows one quest group as a card in a list. UpdateInfo turns the card's list index into a group
 * number and looks that group up. It then fills in the name, reputation, reputation status, quest
 * count and icon, and greys out locked groups with a shared disabled material. MakeSelected and
 * MakeReset tween the colour of the card's own Image to show or clear selection.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class FractionCard : ListMember
{
	public Text NameLabel;
	public Text ReputationLabel;
    public Text QuestsLabel;
    public int Fraction;

    public Text ReputationStatus;

    QuestGroup currentFraction = null;

    public Image Icon = null;
    public Image Background = null;
    
    public override void SetType(int i)
    {

    }

    public override void MakeSelected()
    {
        Image image = GetComponent<Image>();
        // Selection fades in over 0.3 s to the quest window's selected colour, while MakeReset
        // returns to white faster, in 0.1 s.
        GoTweenConfig config = new GoTweenConfig().colorProp("color", QuestWindow.Instance.SelectedColor);
        Go.to(image, 0.3f, config);
    }

    public override void MakeReset()
    {
        Image image = GetComponent<Image>();
        GoTweenConfig config = new GoTweenConfig().colorProp("color", Color.white);
        Go.to(image, 0.1f, config);
    }

    public override void UpdateInfo()
    {
        // Group numbers start at 1 while list indices start at 0, so the card at index 0 shows
        // group 1; the same number is used for the quest count and icon lookups below.
        Fraction = Index + 1;
        currentFraction = BalanceController.Instance.GetQuestGroup(Fraction);

        // When no group exists for the number, nothing is updated and the card keeps what it
        // showed before.
        if(currentFraction != null)
        {
            if(currentFraction.IsUnlocked())
            {
                // A null material makes both images render normally again after having been
                // disabled.
                Background.material = null;
                Icon.material = null;
            }
            else                            // Dissabled colors
            {
                Background.material = Interface.Instance.DisabledMaterial;
                Icon.material = Interface.Instance.DisabledMaterial;
            }

            NameLabel.text = TextController.Instance.getText(currentFraction.Name).ToUpper();

            int CurReputation = currentFraction.Reputation;
            int MaxReputation = currentFraction.MaxReputation;

            // For example, 35 reputation out of 100 reads "35/100".
            ReputationLabel.text = string.Empty + CurReputation + "/" + MaxReputation;


            // The status comes from the current reputation together with the group's ID and is
            // cast to int to fetch its localized text.
            Enums.Reputation ReputationStatu = QuestController.Instance.getReputation(CurReputation, currentFraction.ID);

            ReputationStatus.text = TextController.Instance.getReputationText((int)ReputationStatu);


            int QuestsCount = QuestController.Instance.getQuestCount(Fraction);
            QuestsLabel.text = QuestsCount.ToString();


            Sprite icon = Storage.Instance.GetQuestGroupIcon(Fraction);

            // A missing icon leaves the previous sprite in place; SetNativeSize resizes the Image
            // to the new sprite's pixel size.
            if(icon != null)
            {
                Icon.sprite = icon;
                Icon.SetNativeSize();
            }
        }    
    }    

    

	

}
