/*
 * Singleton settings window that shows the version, user ID and current language, drives the sound
 * and music sliders, and shows or hides the language list. Volume levels go to MainController and
 * PlayerPrefs. A switch to mute remembers the earlier level so that the next switch restores it.
 * Language cards call SetLanguage, which sets the label and the static LanguageCode, hides the
 * list and applies the language through MainController.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingWindow : MonoBehaviour {

	public GameObject LanguageList;
	public static int LanguageCode = 1;
	public static SettingWindow Instance;
	public Text LanguageLabel;
	public Text VersionLabel;
	public Text UserIDLabel;

	public Slider SoundSlider;
	public Slider MusicSlider;

	private float prevSoundValue;
	private float prevMusicValue;

	void Awake() {
		// A second instance destroys only this component, not its GameObject, so Instance stays
		// the first one.
		if (Instance == null)
			Instance = this;
		else
			Destroy(this);
	}

	void OnEnable () {
		VersionLabel.text = MainController.ClientVersion;
		UserIDLabel.text = string.Empty + ServerController.UserID;
		// With CurrentLanguage at 0, the label and LanguageCode are left as they were.
		if (MainController.CurrentLanguage != 0) {
			string name = TextController.Instance.GetLanguageName(MainController.CurrentLanguage);
			LanguageCode = MainController.CurrentLanguage;
			LanguageLabel.text = name;
		}
		SoundSlider.value = MainController.SoundVolume;
		MusicSlider.value = MainController.MusicVolume;
	}

	public void SwitchVolume () {
		if (MainController.SoundVolume > 0) {
			// prevSoundValue is held only in memory and starts at 0, so unmuting a volume that was
			// already 0 before any mute keeps it at 0.
			prevSoundValue = MainController.SoundVolume;
			SetVolume(0f);
			SoundSlider.value = 0;
		} else {
			SetVolume(prevSoundValue);
			SoundSlider.value = prevSoundValue;
		}
	}

	public void SetVolume (float value) {
		MainController.SoundVolume = value;
		PlayerPrefs.SetFloat("SoundVolume", value);
	}

	public void SwitchMusic () {
		if (MainController.MusicVolume > 0) {
			prevMusicValue = MainController.MusicVolume;
			SetMusic(0f);
			MusicSlider.value = 0;
		} else {
			SetMusic(prevMusicValue);
			MusicSlider.value = prevMusicValue;
		}
	}

	public void SetMusic (float value) {
		MainController.MusicVolume = value;
		// Unlike SetVolume, this also passes the new level to SoundController straight away.
		SoundController.Instance.SetMusicVolume(value);
		PlayerPrefs.SetFloat("MusicVolume", value);
	}

	public void PressLanguage () {
		if (!LanguageList.gameObject.activeSelf) {
			LanguageList.SetActive(true);
		} else {
			LanguageList.SetActive(false);
		}
	}

	public void SetLanguage (int code, string title) {
		Debug.Log(code + ";" + title);
		LanguageLabel.text = title;
		LanguageCode = code;
		LanguageList.SetActive(false);
		MainController.Instance.SetLanguage(code);
	}

	public void OpenConnectionWindow () {
		Interface.Instance.OpenConnectionWindow();
	}

	public void CloseWindow () {
		Interface.Instance.CloseSettingWindow();
	}
}
