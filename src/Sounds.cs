/*
 * Plays named sound effects through one AudioSource. A name is looked up first among groups, where
 * a random clip is picked, and then among single clips. On Awake the first instance becomes inst,
 * and each configured clip is swapped for a same-named .wav file from a Sounds folder next to the
 * data folder when that file loads. Play starts a clip at most once per frame, using a per-clip
 * count that LateUpdate empties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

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

	/// <summary>
	/// Counts Play calls for each clip since the last LateUpdate; only the first call in a frame
	/// reaches PlayOneShot.
	/// </summary>
	private Dictionary<AudioClip, int> _cachCount = new Dictionary<AudioClip, int>();

	public static Sounds inst
	{
		get;
		private set;
	}

	private void Awake()
	{
		// A later instance leaves inst unchanged and never fills its own dictionaries.
		if (inst != null)
		{
			return;
		}
		inst = this;
		if (audioSource == null)
		{
			audioSource = GetComponent<AudioSource>();
		}
		for (int i = 0; i < audioClips.Length; i++)
		{
			// Replacement runs before the dictionaries are built, so they store the loaded clips,
			// still keyed by the original names.
			audioClips[i] = ReplaceFromFile(audioClips[i]);
		}
		foreach (Group group in groups)
		{
			for (int j = 0; j < group.audioClips.Count; j++)
			{
				group.audioClips[j] = ReplaceFromFile(group.audioClips[j]);
			}
		}
		foreach (AudioClip audioClip in audioClips)
		{
			if (audioClip)
			{
				// Dictionary.Add throws on a duplicate clip name, while null entries are only
				// logged and skipped.
				dicClips.Add(audioClip.name, audioClip);
				continue;
			}
			Debug.LogError("clip == null");
		}
		foreach (Group group in groups)
		{
			// Group names must be unique for the same reason.
			dicGroups.Add(group.name, group.audioClips);
		}
	}

	public static AudioClip ReplaceFromFile(AudioClip clip)
	{
		string folder = "file://" + Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("/")) + "/Sounds/";
		string uri = folder + clip.name + ".wav";
		WWW www = new WWW(uri);
		// error and bytesDownloaded are read right after construction with no yield; an error or
		// zero bytes keeps the original clip.
		if (www.error == null || www.error == string.Empty)
		{
			if (www.bytesDownloaded > 0)
			{
				AudioClip audioClip = www.GetAudioClip(false, false);
				// The loaded clip takes the old name so name lookups and the dictionaries still
				// match.
				audioClip.name = clip.name;
				return audioClip;
			}
		}
		return clip;
	}


	private void LateUpdate()
	{
		_cachCount.Clear();
	}

	private List<AudioClip> GetList(string nameClip)
	{
		List<AudioClip> clips = null;
		if (dicGroups.TryGetValue(nameClip, out clips))
		{
			return clips;
		}
		return null;
	}

	/// <summary>
	/// A group and a single clip with the same name resolve to the group; an unknown name returns
	/// null.
	/// </summary>
	public AudioClip GetClip(string clipName)
	{
		List<AudioClip> list = GetList(clipName);
		if (list != null && list.Count > 0)
		{
			// Range with ints excludes the upper bound, so any index from 0 to Count - 1 can be
			// picked.
			AudioClip audioClip = list[UnityEngine.Random.Range(0, list.Count)];
			if (audioClip == null)
			{
				Debug.LogError("list - clip == null ");
			}
			return audioClip;
		}
		AudioClip clip = null;
		if (dicClips.TryGetValue(clipName, out clip))
		{
			return clip;
		}
		return null;
	}

	public void Play(AudioClip clip)
	{
		int playCount = 0;
		bool isCounted = _cachCount.TryGetValue(clip, out playCount);
		if (playCount < 1 && audioSource)
		{
			audioSource.PlayOneShot(clip);
		}
		if (isCounted)
		{
			_cachCount[clip] = ++playCount;
		}
		else
		{
			_cachCount.Add(clip, ++playCount);
		}
	}

	/// <summary>
	/// Unknown names are ignored without logging.
	/// </summary>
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
