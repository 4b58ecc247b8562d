using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A named sound effect, loaded on first use from Resources/Sounds. Play sounds it in the world
/// at the game volume, PlayUI as interface feedback at the UI volume; pitch is an offset from the
/// normal 1.
/// </summary>
public class Sound {
	public static Sound UIcancel = new Sound("UIcancel");
	public static Sound UIconfirm = new Sound("UIconfirm");
	public static Sound swoosh = new Sound("swoosh");
	public static Sound openDoor = new Sound("openDoor");
	public static Sound closeDoor = new Sound("closeDoor");
	public static Sound kickDoor = new Sound("kickDoor");
	public static Sound coins = new Sound("coins");
	public static Sound eat = new Sound("eat");
	public static Sound potionDrink = new Sound("potionDrink");
	public static Sound hitGround = new Sound("hitGround");
	/// <summary>
	/// Indexed by how bad the hit was: 0 light, 1 medium, 2 heavy.
	/// </summary>
	public static Sound[] malePlayerHit = { new Sound("malePlayerHit0"), new Sound("malePlayerHit1"), new Sound("malePlayerHit2") };
	public static Sound[] femalePlayerHit = { new Sound("femalePlayerHit0"), new Sound("femalePlayerHit1"), new Sound("femalePlayerHit2") };

	private static Dictionary<string, Sound> named = new Dictionary<string, Sound>();

	public string name;
	private AudioClip clip;
	private bool loaded;

	public Sound(string name) {
		this.name = name;
	}

	public static Sound Find(string soundName) {
		Sound s;
		if (!named.TryGetValue(soundName, out s)) named[soundName] = s = new Sound(soundName);
		return s;
	}

	public virtual void Play(Vector3 position, float volume = 1, float pitch = 0) {
		PlayAt(position, volume * WI.volume, pitch);
	}

	public virtual void PlayUI(float pitch = 0) {
		PlayAt(Camera.main ? Camera.main.transform.position : Vector3.zero, WI.volumeUI, pitch);
	}

	private void PlayAt(Vector3 position, float volume, float pitch) {
		if (!loaded) {
			loaded = true;
			clip = Resources.Load("Sounds/" + name) as AudioClip;
			if (!clip) Debug.LogWarning("Sound not found: " + name);
		}
		if (!clip || volume <= 0) return;
		var go = new GameObject("Sound " + name);
		go.transform.position = position;
		var source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.pitch = Mathf.Max(0.1f, 1 + pitch);
		source.Play();
		UnityEngine.Object.Destroy(go, clip.length / source.pitch + 0.1f);
	}
}
