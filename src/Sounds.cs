using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The first instance becomes the singleton; later ones skip all setup.
/// </summary>
public class Sounds : MonoBehaviour
{
	[Serializable]
	private class Group
	{
		public string name = string.Empty;

		public List<AudioClip> audioClips = new List<AudioClip>();
	}

	[SerializeField]
	private AudioSource audioSource;

	[SerializeField]
	private AudioClip[] audioClips;

	[SerializeField]
	private Group[] groups;

	private Dictionary<string, List<AudioClip>> dicGroups = new Dictionary<string, List<AudioClip>>();

	private Dictionary<string, AudioClip> dicClips = new Dictionary<string, AudioClip>();

	private Dictionary<AudioClip, int> _cachCount = new Dictionary<AudioClip, int>();

	public static Sounds inst
	{
		get;
		private set;
	}

	private void Awake()
	{
		if (inst != null)
		{
			return;
		}
		inst = this;
		if (audioSource == null)
		{
			audioSource = GetComponent<AudioSource>();
		}
		// Replacement runs before indexing, so dictionary keys come from the replaced clips, which
		// keep the original names.
		for (int i = 0; i < audioClips.Length; i++)
		{
			audioClips[i] = ReplaceFromFile(audioClips[i]);
		}
		Group[] array = groups;
		foreach (Group group in array)
		{
			for (int j = 0; j < group.audioClips.Count; j++)
			{
				group.audioClips[j] = ReplaceFromFile(group.audioClips[j]);
			}
		}
		AudioClip[] array2 = audioClips;
		foreach (AudioClip audioClip in array2)
		{
			if ((bool)audioClip)
			{
				// Duplicate clip names or group names make Add throw and abort the rest of Awake.
				dicClips.Add(audioClip.name, audioClip);
				continue;
			}
			Debug.LogError("clip == null");
		}
		Group[] array3 = groups;
		foreach (Group group2 in array3)
		{
			dicGroups.Add(group2.name, group2.audioClips);
		}
	}

	public static AudioClip ReplaceFromFile(AudioClip clip)
	{
		string text = "file://" + Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("/")) + "/Sounds/";
		string uri = text + clip.name + ".wav";
		// The request is read without waiting for it, so the file only replaces the clip if the
		// data is already there.
		WWW www = new WWW(uri);
		if (www.error == null || www.error == string.Empty)
		{
			if (www.bytesDownloaded > 0)
			{
				AudioClip audioClip = www.GetAudioClip(false, false);
				audioClip.name = clip.name;
				return audioClip;
			}
		}
		return clip;
	}


	private void LateUpdate()
	{
		// Cleared each frame, so a clip plays at most once per frame however often it is
		// requested.
		_cachCount.Clear();
	}

	private List<AudioClip> GetList(string nameClip)
	{
		List<AudioClip> value = null;
		if (dicGroups.TryGetValue(nameClip, out value))
		{
			return value;
		}
		return null;
	}

	public AudioClip GetClip(string clipName)
	{
		// Group names win over clip names; a group picks a random member on each call.
		List<AudioClip> list = GetList(clipName);
		if (list != null && list.Count > 0)
		{
			AudioClip audioClip = list[UnityEngine.Random.Range(0, list.Count)];
			if (audioClip == null)
			{
				Debug.LogError("list - clip == null ");
			}
			return audioClip;
		}
		AudioClip value = null;
		if (dicClips.TryGetValue(clipName, out value))
		{
			return value;
		}
		return null;
	}

	public void Play(AudioClip clip)
	{
		int value = 0;
		bool num = _cachCount.TryGetValue(clip, out value);
		// Repeat requests in the same frame are counted but not played.
		if (value < 1 && (bool)audioSource)
		{
			audioSource.PlayOneShot(clip);
		}
		if (num)
		{
			_cachCount[clip] = ++value;
		}
		else
		{
			_cachCount.Add(clip, ++value);
		}
	}

	public void Play(string clipName)
	{
		AudioClip clip = GetClip(clipName);
		if (clip != null)
		{
			Play(clip);
		}
	}

	public void ButtonClick()
	{
		Play("common_click");
	}

	public void ComicsNext()
	{
		Play("common_click");
	}

	public void TakePrize()
	{
		Play("chest_open");
	}

	public void BuySuccess()
	{
		Play("buy");
	}

	public void PanelShow()
	{
		Play("panel_open");
	}

	public void PanelHide()
	{
		Play("panel_close");
	}
}
