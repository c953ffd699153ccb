/*
 * A persistent singleton that plays game audio. One-shot GUI and board effects go to a growing
 * pool of AudioSources. Cube effects play on sources the caller supplies, and the manager dims
 * them against each other. Looping background music fades between tracks. PlayBGM and FadeOutBGM
 * share nextBGM: when the fade coroutine reaches silence, it starts whatever track is still
 * pending. On resume, FadeInBGM brings music back, sharing t and isFadingBGM with
 * OnApplicationPause and SwicthBGM.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour {
	public static AudioManager inst;
	public AudioClip[]	cubeSfx;
	public AudioClip[]	bgm;
	public AudioClip[]	guiSfx;
	public AudioClip[]	boardSfx;
	List<AudioSource> audioList = new List<AudioSource>(); 
	
	public GameObject AudioSoruceHolder;
	
	/// <summary>
	/// Most recently requested track. FadeOutBGM resets it to NONE, and PlayBGM ignores a request
	/// equal to it.
	/// </summary>
	BGM nextBGM = BGM.NONE;
	/// <summary>
	/// Maps each cube source to the clip last started on it. PlayCubeSfx removes a source once it
	/// is null or has stopped playing.
	/// </summary>
	Dictionary<AudioSource,AudioClip>	activeSfx = new Dictionary<AudioSource, AudioClip>();
	/// <summary>
	/// Scratch list for stale keys, because the dictionary cannot be changed while it is being
	/// enumerated.
	/// </summary>
	List<AudioSource> removeKeys = new List<AudioSource>();
	
	/// <summary>
	/// Bag of happy clips drawn without replacement. ResetHappySfxRandList must fill it before
	/// RandNextHappy draws.
	/// </summary>
	List<AudioClip> happySfxRandList = new List<AudioClip>();
	AudioClip currentHappySfx;
	
	/// <summary>
	/// True while FadeInBGM runs. It blocks SwicthBGM and stops a second fade-in from starting.
	/// </summary>
	bool isFadingBGM = false;
	
	public AudioSource audioSourceBGM;
	/// <summary>
	/// Fade-in progress. Below zero the volume stays at zero, so the -1 set on resume gives about
	/// two seconds of silence at 0.5 per second before the two-second ramp.
	/// </summary>
	float t;
	
	float SFX_DIM_VOLUME { get { return GameSetting.inst.soundOn ? 0.25f : 0f; } }
	
	void Awake() {
		inst = this;
	
		
		DontDestroyOnLoad(gameObject);
		
	}
	
	public void ResetHappySfxRandList() {
		happySfxRandList.Add(cubeSfx[(int)CUBE_SFX.HAPPY1]);
		happySfxRandList.Add(cubeSfx[(int)CUBE_SFX.HAPPY2]);
		happySfxRandList.Add(cubeSfx[(int)CUBE_SFX.HAPPY3]);
		happySfxRandList.Add(cubeSfx[(int)CUBE_SFX.HAPPY4]);
		happySfxRandList.Add(cubeSfx[(int)CUBE_SFX.HAPPY5]);
	}
	
	/// <summary>
	/// With random false, returns the previous pick. With true, removes a random clip and refills
	/// the bag after the fifth draw, so each clip plays once per round of five.
	/// </summary>
	public AudioClip RandNextHappy(bool random) {
		if(random == true) {
			int randIndex = Random.Range(0, happySfxRandList.Count);
			currentHappySfx = happySfxRandList[randIndex];
			happySfxRandList.RemoveAt(randIndex);
			
			if(happySfxRandList.Count == 0) {
				ResetHappySfxRandList();
			}
		}
		return currentHappySfx;
	}
	
	void PlaySfx(AudioClip clip, float delay) {
		// Takes the first idle pooled source. The pool grows only when every source is busy.
		AudioSource audioSource = audioList.Find(m => !m.isPlaying);
		if(audioSource == null) {
			audioSource = AudioSoruceHolder.AddComponent<AudioSource>();
			audioList.Add(audioSource);
		}
		
		audioSource.clip = clip;
		audioSource.loop = false;
		audioSource.volume = GameSetting.inst.soundOn ? 1 : 0;
		if(delay > 0) {
				audioSource.PlayDelayed(delay);
		} else {
			audioSource.Play();
		}
	}
	
	public void PlayGUISfx(GUI_SFX clip, float delay = 0f) {
		int id = (int) clip;
		PlaySfx(guiSfx[id], delay);
	}
	
	public void PlayBoardSfx(BOARD_SFX clip, float delay = 0f) {
		int id = (int) clip;
		PlaySfx(boardSfx[id], delay);
	}
	
	
	/// <summary>
	/// Starts only an enabled, idle source; a busy source keeps its current clip.
	/// </summary>
	void Play(AudioSource audioSource, AudioClip clip, bool loop) {
		if(audioSource != null && audioSource.enabled == true) {
			if(audioSource.isPlaying == false) {
				audioSource.clip = clip;
				audioSource.loop = loop;
				audioSource.volume = GameSetting.inst.soundOn ? 1f : 0f;
				if(audioSource.enabled) {
					audioSource.Play();
				}
			}
		}
	}
	
	public void PlayCubeSfx (AudioSource audioSource, CUBE_SFX id) {
		PlayCubeSfx(audioSource, cubeSfx[(int)id]);
	}
	
	bool isHappySfx(AudioClip clip) {
		return isClipSfx(clip, CUBE_SFX.HAPPY1) || isClipSfx(clip, CUBE_SFX.HAPPY2) || isClipSfx(clip, CUBE_SFX.HAPPY3) || isClipSfx(clip, CUBE_SFX.HAPPY4) || isClipSfx(clip, CUBE_SFX.HAPPY5);
	}
	
	bool isClipSfx(AudioClip clip, CUBE_SFX id)
	{
		return (clip == cubeSfx[(int)id]);
	}
	
	public void PlayCubeSfx(AudioSource audioSource, AudioClip clip) {
		// An EXCITED clip is never interrupted. Any other clip is stopped so that Play, which
		// skips busy sources, can start the new one.
		if(audioSource.isPlaying) {
			if(isClipSfx(audioSource.clip, CUBE_SFX.EXCITED)) {
				return;
			}
			audioSource.Stop();
		}
		
		Play(audioSource, clip, false);
		activeSfx[audioSource] = clip;
		
		// A happy clip dims every other playing source unless it is happy or EXCITED. Otherwise,
		// IDLE sources are dimmed, a new IDLE clip is dimmed while a non-idle one plays, and a new
		// non-EXCITED clip is dimmed while a happy one plays.
		bool isPlayHappySfx = isHappySfx(clip);
		foreach(AudioSource audioKey in activeSfx.Keys) {
			if(audioKey == audioSource) {
				continue;
			} else if(audioKey != null && audioKey.isPlaying) {
				
				// dim others playing sounds
				if(isPlayHappySfx) {
					// if playing happy sound.
					// dim if not happy
					 if(!(isHappySfx(audioKey.clip) || isClipSfx(audioKey.clip, CUBE_SFX.EXCITED)) && audioKey.volume != SFX_DIM_VOLUME) {
						audioKey.volume = SFX_DIM_VOLUME;
					}
				} else {
					if(isClipSfx(audioKey.clip, CUBE_SFX.IDLE)) {
						//if idle sound is playing, dim it, no matter what queue up.
						if(audioKey.volume != SFX_DIM_VOLUME) {
							audioKey.volume = SFX_DIM_VOLUME;
						}
					} else if(isClipSfx(clip, CUBE_SFX.IDLE) && !isClipSfx(audioKey.clip, CUBE_SFX.IDLE) && audioSource.volume != SFX_DIM_VOLUME) {
						//if playing idle sound, and other sound is still playing, dim it
						audioSource.volume = SFX_DIM_VOLUME;
					} else if(isHappySfx(audioKey.clip) && !isPlayHappySfx && audioSource.volume != SFX_DIM_VOLUME && !isClipSfx(clip, CUBE_SFX.EXCITED)) {
						//if dim happy sound for normal sfx if happy sound is still playing
						audioSource.volume = SFX_DIM_VOLUME;
					}
				}
			} else {
				// Null or finished sources are collected here and removed after the loop.
				removeKeys.Add(audioKey);
			}
		}
		
		
		if(removeKeys.Count > 0) {
			foreach(AudioSource audioKey in removeKeys) {
				activeSfx.Remove(audioKey);
			}
			removeKeys.Clear();
		}
	}
	
	public void PlayBGM (BGM id, bool toFade = true) {
		if(nextBGM != id) {
			// Fades out when asked to and when FadeOutBGM accepts; otherwise switches at once.
			// Setting nextBGM afterwards lets the fade coroutine start this track.
			if(!toFade || toFade && !FadeOutBGM()) {
				audioSourceBGM.Stop();
				audioSourceBGM.volume = 1f;
				Play(audioSourceBGM, bgm[(int)id], true);
				audioSourceBGM.volume = GameSetting.inst.musicOn ? 1f : 0f;
			}
			nextBGM = id;
		}
	}
	
	
	public bool FadeOutBGM () 
	{
		nextBGM = BGM.NONE;
		// Fades only a playing track at full volume. A muted track returns false and is switched
		// immediately.
		if(audioSourceBGM != null && audioSourceBGM.volume == 1f && audioSourceBGM.isPlaying) 
		{
			
			StartCoroutine(FadeOut(audioSourceBGM));
			return true;	
		}
		return false;
	}
	
	IEnumerator FadeOut (AudioSource audioSource)
	{
		float t = 0;
		while(audioSource.volume > 0) {

			// Each frame the volume moves toward zero by a t² share. t reaches 1 after about 1.43
			// seconds, which forces zero.
			t += Time.deltaTime * 0.7f;
			if(t < 1) {
				audioSource.volume = Mathf.Lerp(audioSource.volume, 0f, t * t );
			} else {
				audioSource.volume = 0;
				t = 1f;
			}
			yield return 0;
		}
		audioSource.Stop();
		// Restores full volume so the next track, and later fades, start from 1.
		audioSource.volume = 1f;
		if(nextBGM != BGM.NONE) {
			Play(audioSource, bgm[(int)nextBGM], true);
			if(audioSource == audioSourceBGM) {
				audioSource.volume = GameSetting.inst.musicOn ? 1f : 0f;
			}
		}
	}
	
	void OnApplicationPause(bool pause) {
		if(GameSetting.inst != null) {
			if (pause) {
				// Pausing only silences the music; resume fades it back in.
				audioSourceBGM.volume = 0;
				Debug.Log("pause");
			}
			else {
				Debug.Log("resume");
				if(!isFadingBGM) {
					t = -1;
					isFadingBGM = true;
					StartCoroutine(FadeInBGM());
				} else {
					// A fade already running is rewound instead of starting a second coroutine.
					t = -1;
				}
			}
		}
	}

	public void SwicthBGM(bool isOn) {
		if(!isFadingBGM) {
			if(isOn)
				audioSourceBGM.volume = 1f;
			else
				audioSourceBGM.volume = 0;
		}
	}

	IEnumerator FadeInBGM() {
		// Starts just above zero, so a SwicthBGM call made before this point is overridden.
		audioSourceBGM.volume = 0.001f;
	while (t < 1) {
			
			t += Time.deltaTime * 0.5f;
			if(t<0)
			{
				audioSourceBGM.volume=0;	
			}else{
				if(t < 1) {
					if(GameSetting.inst.musicOn) 
						audioSourceBGM.volume = Mathf.Lerp(0, 1f, t * t );
					else
						audioSourceBGM.volume = 0;
				} else {
					if(GameSetting.inst.musicOn)
						audioSourceBGM.volume = 1;
					else
						audioSourceBGM.volume = 0;
				}
			}
			yield return 0;
		}
		isFadingBGM = false;
	}
		
}
