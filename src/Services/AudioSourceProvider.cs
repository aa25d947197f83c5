/*
 * Owns every AudioSource used for music, effects and video. Each source sits on its own GameObject
 * under one parent object that carries a DontDestroyOnLoad component. Sources start inactive with
 * playOnAwake off, and a source counts as free whenever it is not playing. Effect requests grow
 * the pool on demand, while music and video requests only return sources that already exist and
 * can yield null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Alsanor.Adv5.Core;
using Tasks = System.Threading.Tasks;

namespace Alsanor.Adv5.Services
{
	public class AudioSourceProvider : IDisposable
	{
		private enum AudioType
		{
			Music,
			SFX,
			Video
		}

		private readonly List<AudioSource> sfxSources = new List<AudioSource>();
		private readonly List<AudioSource> musicSources = new List<AudioSource>();
		private AudioSource videoSource;
		private GameObject parent;

		public AudioSourceProvider()
		{
			parent = new GameObject("AudioService");
			parent.AddComponent<DontDestroyOnLoad>();
		}

		public void Dispose()
		{
			// The video source is in neither list. It goes away together with parent, since it is
			// one of its children.
			foreach (var source in sfxSources)
			{
				source.DestroyOwner();
			}

			foreach (var source in musicSources)
			{
				source.DestroyOwner();
			}

			GameObject.Destroy(parent);
		}

		public void InitMusic(int count)
		{
			for (var i = 0; i < count; i++)
			{
				CreateAndAddAudioSource(AudioType.Music);
			}
		}

		public void InitSFX(int count)
		{
			for (var i = 0; i < count; i++)
			{
				CreateAndAddAudioSource(AudioType.SFX);
			}
		}

		public void InitVideo()
		{
			CreateAndAddAudioSource(AudioType.Video);
		}

		public AudioSource GetAudioSourceSFX()
		{
			return GetOrCreateAudioSource(AudioType.SFX);
		}

		public AudioSource GetAudioSourceMusic()
		{
			return GetAudioSourceIfAvailable(AudioType.Music);
		}

		public AudioSource GetAudioSourceVideo()
		{
			return GetAudioSourceIfAvailable(AudioType.Video);
		}

		private AudioSource CreateAudioSource(string name)
		{
			var obj = new GameObject(name);
			var source = obj.AddComponent<AudioSource>();

			source.playOnAwake = false;
			source.gameObject.SetActive(false);
			obj.transform.SetParent(parent.transform);

			return source;
		}

		private AudioSource GetOrCreateAudioSource(AudioType type)
		{
			var audioSource = GetAudioSourceIfAvailable(type);

			if (audioSource == null)
			{
				audioSource = CreateAndAddAudioSource(type);
			}

			return audioSource;
		}

		private AudioSource GetAudioSourceIfAvailable(AudioType type)
		{
			switch (type)
			{
				case AudioType.SFX:
					return sfxSources.FirstOrDefault(a => !a.isPlaying);
				case AudioType.Music:
					return musicSources.FirstOrDefault(a => !a.isPlaying);
				case AudioType.Video:
					return videoSource;
			}

			// Reached only for a value outside the three enum members.
			return videoSource;
		}

		private AudioSource CreateAndAddAudioSource(AudioType type)
		{
			// The GameObject is named after the enum member, such as Music or SFX.
			var source = CreateAudioSource(type.ToString());

			switch (type)
			{
				case AudioType.SFX:
					sfxSources.Add(source);
					break;
				case AudioType.Music:
					musicSources.Add(source);
					break;
				default:
					// Video is kept as a single source, so a second InitVideo call replaces the
					// reference and the older object stays under parent.
					videoSource = source;
					break;
			}

			return source;
		}
	}
}
