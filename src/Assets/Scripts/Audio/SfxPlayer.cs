/*
 * Plays effects loaded by id from Resources under Audio/ through one AudioSource added in Awake.
 * Play layers one-shots, and PlayOnly stops everything on the source first. PlayDelayed sets the
 * source's own clip, so a later delayed call replaces an earlier one. Volume uses MusicPlayer's
 * decibel rule.
 */
using UnityEngine;

namespace RoadTrip2017.Audio
{
	public class SfxPlayer : MonoBehaviour
	{
		private AudioSource audioSource;

		public void Awake()
		{
			audioSource = gameObject.AddComponent<AudioSource>();
		}

		public void Play(string sfxId)
		{
			audioSource.PlayOneShot(GetClip(sfxId));
		}

		public void PlayOnly(string sfxId)
		{
			audioSource.Stop();
			Play(sfxId);
		}

		public void PlayDelayed(string sfxId, float delay)
		{
			audioSource.clip = GetClip(sfxId);
			audioSource.PlayDelayed(delay);
		}

		public void SetVolume(float db)
		{
			audioSource.volume = db <= -80f ? 0f : Mathf.Pow(10f, db / 20f);
		}

		private AudioClip GetClip(string sfxId)
		{
			return Resources.Load<AudioClip>("Audio/" + sfxId);
		}
	}
}
