/*
 * Shows a hero visual as a child of this transform. UpdateProfile picks an animated prefab for
 * Dynamic, or a static image for any other type, from Storage. It instantiates that prefab only
 * when the "BasicClass.SubClass" key differs from the last one built, or after Activate has
 * cleared heroInitiated. The old instance is destroyed before a new one is made, and Hide destroys
 * it on request. Scale is applied only when an instance is created, so SetScale must come before
 * the UpdateProfile that should use it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroProfile : MonoBehaviour {
    private string PrevClass;
    private GameObject HeroObject;
    private Vector3 HeroScale = new Vector3(0.5f, 0.5f, 1);
    private Color HideColor = new Color(0.5f, 0.5f, 0.5f, 1);
	/// <summary>
	/// Cleared by Activate to force a rebuild even when the class key is unchanged.
	/// </summary>
	bool heroInitiated=false;
	Enums.ProfileType Type;
    public void SetScale(Vector3 v) {
        HeroScale = v;
    }

    public void SetVisible(bool value) {
    }

    public void Hide() {
        if (HeroObject != null) {
            Destroy(HeroObject);
        }
    }
	public void Activate (){
		heroInitiated = false;
	}
    /// <summary>
    /// Sets correct hero image & animation
    /// </summary>
	public void UpdateProfile(int BasicClass, int HeroSubClass, Enums.ProfileType type) {
		GameObject prefab;
		if (type == Enums.ProfileType.Dynamic) {
			 prefab = Storage.Instance.GetHeroAnimation (BasicClass, HeroSubClass);
		
			// The Wait state is set on the object Storage returned, before any cloning, and only
			// when it is not null.
			if (prefab != null)
				prefab.GetComponent<AnimationContainer>().SetState(AnimationState.Wait);
		} else if(type==Enums.ProfileType.Hiden){
			 prefab = Storage.Instance.GetHeroImage (BasicClass, HeroSubClass);
		}
		else {

			prefab = Storage.Instance.GetHeroImage (BasicClass, HeroSubClass);
			
		}

		Type = type;

		string subclassName = "" + BasicClass + "." + HeroSubClass;
		// Calling twice with (2, 3) builds once, while (2, 3) followed by (2, 4) rebuilds. When
		// the prefab is null, nothing changes and the old instance stays.
		if (prefab != null && (PrevClass!=subclassName || !heroInitiated)) {
            if (HeroObject != null) {
                Destroy(HeroObject);
            }
			// The instance is created at this transform's position, then parented and reset to
			// local zero with the stored scale.
			HeroObject = (GameObject)Instantiate(prefab, transform.position, Quaternion.identity);
			heroInitiated=true;
            HeroObject.transform.SetParent(transform);
            HeroObject.transform.localPosition = Vector3.zero;
            HeroObject.transform.localScale = HeroScale;
            PrevClass = "" + BasicClass + "." + HeroSubClass;
        }
    }

    public void UpdateProfile(SubClass subclass, Enums.ProfileType type) {
        UpdateProfile(subclass.BasicClass, subclass.ID, type);
    }
    
    public void UpdateProfile(Hero h, Enums.ProfileType type) {
        UpdateProfile(h.BasicClass, h.HeroSubClass, type);
    }
}
