/*
 * Keeps one music player alive across scene loads and plays three clips in turn, starting the next
 * clip whenever the source goes quiet and music is enabled.
 */
using UnityEngine;
using System;

public class BGMManager : MonoBehaviour {
	/// <summary>
	/// The first instance to wake claims this and survives scene loads, and later copies destroy
	/// themselves, so GetInstance returns that first one.
	/// </summary>
	private static BGMManager INSTANCE;

	public AudioSource source;
	public AudioClip bgm1;
	public AudioClip bgm2;
	public AudioClip bgm3;
	private float counter = 0f;

	private int index = MathLibrary.Randomize(0, 2);

	void Awake() {
		if(INSTANCE == null) {
			INSTANCE = this;
			DontDestroyOnLoad(gameObject);
		} else {
			Destroy(gameObject);
			return;
		}
	}

	public static BGMManager GetInstance() {
		return INSTANCE;
	}

	public void Play() {
		if(!GameDataScript.BGM_ENABLED) {
			return;
		}

		if(source != null && !source.isPlaying) {
			// The index moves forward before a clip is picked, so an index of 2 wraps to 0 and
			// plays bgm1.
			index = (index + 1) % 3;

			switch(index) {
				case 0:
					source.clip = bgm1;
					break;
				case 1:
					source.clip = bgm2;
					break;
				case 2:
					source.clip = bgm3;
					break;
			}

			source.Play();
		}
	}

	public void Pause() {
		if(!GameDataScript.BGM_ENABLED) {
			return;
		}
		
		source.Pause();
	}

	public void Unpause() {
		if(!GameDataScript.BGM_ENABLED) {
			return;
		}
		
		source.UnPause();
	}

	public void Stop() {
		source.Stop();
	}

	void Update() {
		try {
			counter += Time.deltaTime;
			// Frame time adds up and the source is checked only every 5 seconds, so a finished
			// track is followed within about five seconds.
			if(counter > 5f) {
				counter = 0f;
				
				if(GameDataScript.BGM_ENABLED && source != null && !source.isPlaying) {
					Play();
				}
			}
		} catch(Exception) {
			
		}
	}
}
