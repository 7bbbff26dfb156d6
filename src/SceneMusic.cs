/*
 * Plays music on AudioSources with volume fades run as effects on each object's EffectProc. On
 * Start it hooks FadeVolume to the loading panel's scene-start event, replaces its own clip
 * through Sounds.ReplaceFromFile and plays it; OnDestroy unhooks it.
 */
using UnityEngine;
using Fx;

public class SceneMusic : MonoBehaviour
{
    void Start()
    {
       UILoadingPanel.inst.OnStartLoadScene.AddListener(FadeVolume);
       
       var src = GetComponent<AudioSource>();
       src.clip = Sounds.ReplaceFromFile(src.clip);
       Play(src.clip);
    }
    void OnDestroy()
    {
        if (UILoadingPanel.inst)
            UILoadingPanel.inst.OnStartLoadScene.RemoveListener(FadeVolume);
    }

    public void FadeVolume()
    {
        AddFadeFx(gameObject, false);
    }
	
	public void Play(AudioClip clip, bool loop = true, bool canFx = true)
	{
        // A null clip leaves the current playback untouched.
        if (clip == null)
            return;
        Play(GetComponent<AudioSource>(), clip, loop, canFx);
	}
	
    public void Play(AudioSource source, AudioClip clip, bool loop = true, bool canFx = true)
    {
        // Volume is reset to 1 so a source left at 0 by an earlier fade-out is heard; with canFx
        // the fade-in then runs it from 0 to 1.
        source.volume = 1;
        source.clip = clip;
        source.loop = loop;
        source.Play();

        if (canFx)
            AddFadeFx(source.gameObject, true);
    }

    public void AddFadeFx(GameObject go, bool isIn)
    {
        EffectProc proc = FxManager.GetEffectProc(go);
        // Clearing drops any fade still running on that object, so a new fade-out cannot be
        // overridden by an older fade-in.
        proc.ClearEffects();
        proc.AddEffect(new FxAudioVolume(go, Params.inst.fadingSoundTimeFx) { from = isIn ? 0 : 1, to = isIn ?  1 : 0 });
        proc.UpdateEffects(0);
    }
}
