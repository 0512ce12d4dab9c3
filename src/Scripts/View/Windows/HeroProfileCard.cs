/*
 * Shows a hero at half scale through a linked profile view, with name and level labels; Hide
 * empties both labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroProfileCard : MonoBehaviour
{
	
	public Text ClassLabel;
	public Text LevelLabel;
	
	public HeroProfile profile;
	
	private Vector3 HeroesScale = new Vector3(0.5f, 0.5f, 1f);
	

	
	public void SetProfile(Hero h)
	{
		profile.Activate();
		
		profile.SetScale(HeroesScale);
		
		profile.UpdateProfile(h, SharedData.Enums.ProfileType.Dynamic);
		
		
		// The profile is activated and given h even when h is null; only the labels depend on this
		// check.
		if (h != null )
		{
			ClassLabel.text = h.FullName;

			LevelLabel.text = h.Level.ToString();
		}

	}
	
	public void Hide()
	{

		profile.Hide();
		LevelLabel.text = string.Empty;
		ClassLabel.text = string.Empty;
	}
}
