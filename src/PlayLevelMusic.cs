/*
 * Plays per-level background music. Awake replaces each clip through Sounds.ReplaceFromFile, and
 * SelectLevelClip, called on Start and on resume, plays a clip through SceneMusic.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayLevelMusic : MonoBehaviour
{
    public List<AudioClip> clips;

    void Awake()
    {
        for (int i = 0; i < clips.Count; i++)
        {
            clips[i] = Sounds.ReplaceFromFile(clips[i]);
        }
    }
    void Start()
    {
        SelectLevelClip();
    }

    public void SelectLevelClip()
    {
        if (LevelManager.inst)
        {
            // The level number wraps around the list: with 3 clips, level 7 plays clips[1].
            int index = LevelManager.inst.selectLevel % clips.Count;
            GetComponent<SceneMusic>().Play(clips[index]);
        }
    }
}
