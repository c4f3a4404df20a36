/*
 * Loops the Audio/music resource on an AudioSource added in Awake. SetVolume converts decibels to
 * linear gain, with -80 dB or less giving silence and -6 dB about 0.5.
 */
using UnityEngine;

namespace RoadTrip2017.Audio
{
	public class MusicPlayer : MonoBehaviour
	{
		private AudioSource audioSource;

		public void Awake()
		{
			audioSource = gameObject.AddComponent<AudioSource>();
		}

		public void Start()
		{
			audioSource.clip = Resources.Load<AudioClip>("Audio/music");
			audioSource.loop = true;
			audioSource.Play();
		}

		public void SetVolume(float db)
		{
			audioSource.volume = db <= -80f ? 0f : Mathf.Pow(10f, db / 20f);
		}
	}
}
