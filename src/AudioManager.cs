using UnityEngine;

/// <summary>
/// Keeps the sound option, saved as "SoundOption" (on unless saved off), and plays the effects in
/// Resources/sound.
/// </summary>
public class AudioManager : Singleton<AudioManager> {

	bool soundOption;
	AudioSource audioSrc;

	void Awake() {
		soundOption = PlayerPrefs.GetInt("SoundOption", 1) != 0;
		audioSrc = gameObject.AddComponent<AudioSource>();
	}

	public bool GetSoundOption() {
		return soundOption;
	}

	public void SetSoundOption(bool _value) {
		soundOption = _value;
	}

	public void ProcessSoundOption() {
		soundOption = !soundOption;
		PlayerPrefs.SetInt("SoundOption", soundOption ? 1 : 0);
	}

	public void PlayFX(string fxName) {
		if (soundOption)
			audioSrc.PlayOneShot(Resources.Load<AudioClip>("sound/" + fxName));
	}
}
