/*
 * Keeps the hero given to SetHero, and UpdateWindow writes that hero's localized subclass name
 * into the label, so SetHero must come first.
 */
using UnityEngine;
using UnityEngine.UI;

public class PremiumCard : MonoBehaviour {
	
	public Text Name;
	public Image HeroIcon;
	public Hero CurrentHero;
	// Use this for initialization
	void Start ()
	{
		
	}

	public void SetHero(Hero h)
	{
		CurrentHero = h;
	}

	public void UpdateWindow()
	{
		if (CurrentHero != null)
		{
			string className = TextController.Instance.getText(SharedData.Enums.TextType.HeroSubClass, CurrentHero.HeroSubClass);
			// A null lookup leaves the label's earlier text in place.
			if (className!=null)
			{
				Debug.Log("Hero name"+className);
				Name.text = className;
			}

		}
	}

	// Update is called once per frame
	void Update () {
	
	}
}
