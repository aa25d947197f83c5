/*
 * Plays background music and sound effects on pooled Unity AudioSources and lends one source to
 * video playback. Init must run before anything else, since it builds the AudioSourceProvider and
 * fills its pools with three music sources, five effect sources and one video source. Volumes are
 * read from and written to the injected SettingsStateService. Only the source held in currentMusic
 * is treated as the music track, and a new track crossfades with a playing one over four seconds.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Services
{
	public class AudioService : IDisposable
	{
		private AudioSourceProvider audioSourceProvider;
		/// <summary>
		/// The music source last started by PlayMusic. Stop, pause, resume and volume changes act
		/// only on it, and they do nothing while it is null.
		/// </summary>
		private AudioSource currentMusic;
		private const int MusicSourcesInitialCount = 3;
		private const int SfxSourcesInitialCount = 5;

		[Inject]
		public AudioRegistry AudioRegistry { get; set; }

		[Inject]
		public SettingsStateService Settings { private get; set; }

		public float MusicVolume
		{
			get { return Settings.MusicVolume; }
			private set { Settings.MusicVolume = value; }
		}

		public float SFXVolume
		{
			get { return Settings.SfxVolume; }
			private set { Settings.SfxVolume = value; }
		}

		public void Init()
		{
			audioSourceProvider = new AudioSourceProvider();

			InitMusic();
			InitSFX();
			InitVideo();
		}

		public void SetMusicVolume(float value)
		{
			MusicVolume = value;

			if (currentMusic != null)
			{
				// Music volume is applied to the playing track at once. Effect volume has no such
				// step because PlaySFX reads SFXVolume each time it starts a clip.
				currentMusic.volume = value;
			}
		}

		public void SetSfxVolume(float value)
		{
			SFXVolume = value;
		}

		public void Dispose()
		{
			audioSourceProvider.SafeDispose();
		}

		public void PlayMusic(AudioClip music, bool isLooping = true)
		{
			// The music pool never grows, so this gets null from the provider when all three music
			// sources are playing or still fading.
			PlayMusic(audioSourceProvider.GetAudioSourceMusic(), music, isLooping);
		}

		public void PlaySFX(AudioId id)
		{
			PlaySFX(AudioRegistry.GetAudioClip(id.ToString()));
		}

		public void PlaySFX(AudioClip sfx)
		{
			SetupAudioSourceAndPlay(audioSourceProvider.GetAudioSourceSFX(), sfx, volume:SFXVolume);
		}

		public void StopMusic()
		{
			if (currentMusic != null)
			{
				currentMusic.Stop();
			}
		}

		public void PauseMusic()
		{
			if (currentMusic != null)
			{
				currentMusic.Pause();
			}
		}

		public void UnPauseMusic()
		{
			if (currentMusic != null)
			{
				currentMusic.UnPause();
				FadeAudioSourceVolume(currentMusic, 0f, MusicVolume, 1f).Start();
			}
		}

		public AudioSource GetAudioSourceForVideoPlayer()
		{
			var audioSourceVideo = audioSourceProvider.GetAudioSourceVideo();

			audioSourceVideo.gameObject.SetActive(true);

			return audioSourceVideo;
		}

		private void InitMusic()
		{
			audioSourceProvider.InitMusic(MusicSourcesInitialCount);
		}

		private void InitSFX()
		{
			audioSourceProvider.InitSFX(SfxSourcesInitialCount);
		}

		private void InitVideo()
		{
			audioSourceProvider.InitVideo();
		}

		private void PlayMusic(AudioSource audioSource, AudioClip audioClip, bool loop = false, float pitch = 1)
		{
			// A paused source reports isPlaying as false. A paused track is therefore not faded
			// out, and the new track starts straight at full music volume.
			if (currentMusic != null && currentMusic.isPlaying)
			{
				// This is the crossfade. The old track ramps from the music volume to 0 over four
				// seconds and stops when the tween ends. The new track starts at 0 and ramps up
				// over the same four seconds.
				FadeAudioSourceVolume(currentMusic, MusicVolume, 0f, 4f)
					.ContinueWith(source =>
					{
						source.Stop();
					})
					.Start();

				SetupAudioSourceAndPlay(audioSource, audioClip, loop, pitch, 0);
				FadeAudioSourceVolume(audioSource, 0f, MusicVolume, 4f).Start();
			}
			else
			{
				SetupAudioSourceAndPlay(audioSource, audioClip, loop, pitch, MusicVolume);
			}

			currentMusic = audioSource;
		}

		private void SetupAudioSourceAndPlay(AudioSource audioSource, AudioClip audioClip, bool loop = false,
			float pitch = 1, float volume = 1)
		{
			if (audioSource != null)
			{
				audioSource.loop = loop;
				audioSource.volume = volume;
				audioSource.pitch = pitch;
				audioSource.clip = audioClip;
				audioSource.gameObject.SetActive(true);
				audioSource.Play();
			}
		}

		private IEnumerator<AudioSource> FadeAudioSourceVolume(AudioSource audioSource, float start, float end,
			float duration)
		{
			// The start volume is set when the method is called, not when the coroutine runs,
			// because the method only builds and returns the enumerator. Callers still have to
			// Start it.
			audioSource.volume = start;

			return DOTween.To(() => audioSource.volume, v => audioSource.volume = v, end, duration)
				.Await()
				.ContinueWith(() => Coroutines.Coroutines.Yield(audioSource));
		}
	}
}
