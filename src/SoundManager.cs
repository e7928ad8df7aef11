using UnityEngine;

using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
	#region Variable
	[SerializeField]
	private AudioSource musicAudioSource = null;					//Default Music용 source
	[SerializeField]
	private AudioSource effectAudioSource = null;					//Default Effect용 source
	[SerializeField]
	private List<AudioClip> musicSoundList = null;					//재생할 Music의 List
	[SerializeField]
	private List<AudioClip> effectSoundList = null;					//재생할 Effect의 List
	#endregion

    private static SoundManager instance = null;
	public enum CheckMode { ON = 0, OFF = 1 }						//stored "effectSound"/"backgroundSound": 0 plays, 1 mutes

	public static SoundManager Instance
	{
		get
		{
			if(!instance)
			{
				GameObject soundManager = Instantiate(Resources.Load("Sound/SoundManager") as GameObject) as GameObject;
				soundManager.name = "SoundManager";
				DontDestroyOnLoad(soundManager);
				instance = soundManager.GetComponent<SoundManager>();
			}

			if(instance == null)
				Debug.Log("SoundManager 찾을 수 없음");

			return instance;
		}
	}

	void Awake()
    {
		SetMusicVolume(0.5f);
		SetEffectVolume(0.8f);

		// Any nonzero stored int counts as true, and a missing key reads as 0, so both sources
		// start unmuted until the preference is saved as nonzero.
		bool effectValue = (PlayerPrefs.GetInt("effectSound") == 0) ? false : true;
		bool backgroundValue = (PlayerPrefs.GetInt("backgroundSound") == 0) ? false : true;
		// The stored flag goes straight to mute, so a stored 1 means muted here, while
		// SetEffectSoundMute takes true to mean play.
		effectAudioSource.mute = effectValue;
		musicAudioSource.mute = backgroundValue;

		// The caches are replaced with new lists before the first play, so any clips assigned in
		// the inspector are dropped.
		musicSoundList = new List<AudioClip>();
		effectSoundList = new List<AudioClip>();

		// Runs at creation, so the "main" track starts as soon as the Instance property first
		// builds the manager.
		MusicSoundPlay("main");
	}

	/// <summary>
	/// Clears the static reference so the next Instance access loads a fresh prefab rather than
	/// returning a destroyed object.
	/// </summary>
	void OnDestroy()
	{
		instance = null;
		musicAudioSource = null;
		effectAudioSource = null;

		musicSoundList.Clear();
		musicSoundList = null;
		effectSoundList.Clear();
		effectSoundList = null;
	}

	/// <summary>
	/// effect 볼륨조절
	/// </summary>
	/// <param name="value">0 ~ 1 사이의 값</param>
	public void SetEffectVolume(float value)
	{
		if(value < 0.0f)
			value = 0.0f;
		// Clamps the value into 0..1 before assigning, so 1.5 becomes 1.0 and -0.2 becomes 0.0;
		// the default-music setter below follows the same rule.
		if(value > 1.0f)
			value = 1.0f;

		effectAudioSource.volume = value;
	}

	/// <summary>
	/// 음악 볼륨조절
	/// </summary>
	/// <param name="value">0 ~ 1 사이의 값</param>
	public void SetMusicVolume(float value)
	{
		if(value < 0.0f)
			value = 0.0f;
		if(value > 1.0f)
			value = 1.0f;

		musicAudioSource.volume = value;
	}

	/// <summary>
	/// 효과음을 재생합니다.
	/// </summary>
	/// <param name="soundName">사운드 파일의 이름</param>
	public void EffectSoundPlay(string soundName = "")
    {
        if(string.IsNullOrEmpty(soundName))
        {
            return;
        }

		// Clips are matched by asset name; a miss loads from Resources once and caches the result,
		// so later plays skip the load.
		AudioClip soundClip = effectSoundList.Find(((AudioClip clip) => clip.name.Equals(soundName)));
		if(soundClip == null)
        {
			soundClip = LoadEffectSound(soundName);
			// An unknown name plays nothing and leaves the cache unchanged, so a bad name costs
			// one Resources lookup on every call.
			if(soundClip == null)
				return;
			effectSoundList.Add(soundClip);
		}

		// PlayOneShot lets effects overlap on one source instead of cutting each other off.
		effectAudioSource.PlayOneShot(soundClip);
	}

	AudioClip LoadEffectSound(string soundName)
	{
		return Resources.Load<AudioClip>(string.Format("Sound/Effect/{0}", soundName));
	}

	/// <summary>
	/// 음악 재생을 중지합니다.
	/// </summary>
	public void MusicSoundStop()
	{
		musicAudioSource.Stop();
	}

	/// <summary>
	/// 음악 재생을 일시정지 합니다.
	/// </summary>
	/// <param name="value">true = 일시정지, false = 정지해제</param>
	public void MusicSoundPause(bool value)
	{
		if(value == true)
			musicAudioSource.Pause();
		else
			musicAudioSource.UnPause();
	}

	/// <summary>
	/// 음악을 재생합니다.
	/// </summary>
	/// <param name="soundName">파일 이름</param>
	public void MusicSoundPlay(string soundName = "")
    {
        if(string.IsNullOrEmpty(soundName))
        {
            return;
        }

		AudioClip soundClip = musicSoundList.Find(((AudioClip clip) => clip.name.Equals(soundName)));
        if(soundClip == null)
        {
			soundClip = LoadMusicSound(soundName);
			if(soundClip == null)
			{
				Debug.LogError(soundName + " / Null / " + musicSoundList.Count);
				return;
			}
			musicSoundList.Add(soundClip);
		}

		// Replaces the current track and restarts from the beginning, even when the same clip is
		// already playing.
		musicAudioSource.clip = soundClip;
		musicAudioSource.Play();
	}

		/// <summary>
	/// 사운드 파일을 로드합니다.
	/// </summary>
	/// <param name="soundName">파일 이름</param>
	/// <returns>AudioClip</returns>
	AudioClip LoadMusicSound(string soundName)
	{
		return Resources.Load<AudioClip>(string.Format("Sound/BGM/{0}", soundName));
	}

	/// <summary>
	/// Effect음소거 설정
	/// </summary>
	/// <param name="value">true = 재생, false = 음소거</param>
	public void SetEffectSoundMute(bool value)
	{
		effectAudioSource.mute = !value;
	}

	/// <summary>
	/// background음소거 설정
	/// </summary>
	/// <param name="value">true = 재생, false = 음소거</param>
	public void SetMusicSoundMute(bool value)
	{
		musicAudioSource.mute = !value;
	}
}
