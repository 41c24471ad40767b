/*
 * Plays clips from sounds on the attached AudioSource, using either a given index or a random one
 * from a fixed range.
 */
using UnityEngine;

public class playSoundInAnim_script : MonoBehaviour 
{
	public AudioClip[] sounds;
	private AudioSource audioSource;

	// Use this for initialization
	void Start () {
		audioSource = GetComponent<AudioSource>();
	}
	
	void playSound(int i)
	{
		audioSource.clip = sounds[i];
		audioSource.Play();
	}

	void playRandomSound()
	{
		// Integer Random.Range excludes its maximum, so the index here is 2, 3 or 4; the dash
		// range needs at least 22 clips.
		int random = Random.Range(2,5);
		audioSource.clip = sounds[random];
		audioSource.Play();
	}

	void swooshSound()
	{
		int random = Random.Range(8,17);
		audioSource.clip = sounds[random];
		audioSource.Play();
	}

	void playDashSound()
	{
		int random = Random.Range(19,22);
		audioSource.clip = sounds[random];
		audioSource.Play();
	}
}
