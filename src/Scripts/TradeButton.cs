/*
 * Toggles a button between selected and normal looks by swapping the sprite on its own Image and
 * showing or hiding the SelectImage marker.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(Image))]
public class TradeButton : MonoBehaviour {

	public Image SelectImage;
	public Sprite SelectedSprite;
	public Sprite NormalSprite; 


	// Use this for initialization
	void Start () 
	{
	}
	
    public void SetSelected(bool value)
    {
        if(value)
        {
            SelectImage.gameObject.SetActive(true);
            // RequireComponent guarantees this Image exists.
            GetComponent<Image>().sprite = SelectedSprite;
        }
        else
        {
            SelectImage.gameObject.SetActive(false);
            GetComponent<Image>().sprite = NormalSprite;
        }
    }



}
