/*
 * Fades the attached AudioSource toward a target volume each frame, stepping by ttl1 up or ttl2
 * down, and eases its pitch toward FinalPitch. ZeroToFull starts playback and aims at full volume,
 * and FullToHalf lowers the target to 0.15.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
	AudioSource audioSource;
	public float ttl1 ;
	public float ttl2 ;
	float finalVolume;
	public float FinalPitch =1f;
	// Use this for initialization
	void Start ()
	{
		audioSource = GetComponent<AudioSource>();
		audioSource.volume = 0;
	}
    
	// Update is called once per frame
	void Update ()
	{
		if (audioSource.volume<finalVolume)
		{
audioSource.volume += ttl1;
		}
		else if (audioSource.volume >finalVolume)
		{
			audioSource.volume -= ttl2;
		}

		// Closes 1% of the remaining pitch gap per frame, so the glide speed depends on frame
		// rate.
		audioSource.pitch = Mathf.Lerp(audioSource.pitch, FinalPitch, 0.01f);
	}

	public void ZeroToFull()
	{
		if (!audioSource.isPlaying)
		{
			audioSource.Play();
		}
		
		finalVolume = 1f;
	}

	public void FullToHalf()
	{
		
		finalVolume = 0.15f;
	}
}
