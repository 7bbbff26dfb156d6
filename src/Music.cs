/*
 * Keeps a singleton that cross-fades the Game and Map music holders chosen by scene name.
 * OnStartLoadScene replaces any running effects on the current holder with a one-second volume
 * fade from 1 to 0 and a deactivation effect. OnCompleteLoadScene activates the new scene's holder
 * and fades its volume from 0 to 1 over one second. Start applies the fade-in to whichever scene
 * is current when this object loads.
 */
using UnityEngine;
using Fx;

public class Music: MonoBehaviour
{
    public static Music inst { get; private set; }
    public GameObject Game;
    public GameObject Map;

    void Awake()
    {
        if (inst != null) // на тот случай, если объект как-то будет создан второй раз (например, при перезагрузке уровня)
            return;
        inst = this;
    }
    void Start()
    {
        OnCompleteLoadScene(GameController.currentSceneName);
    }

    public GameObject GetCurObject(string sceneName)
    {
        GameObject go = null;
        // Scene names other than "Map" and "Game" give null, so both load handlers then do
        // nothing.
        if(sceneName == "Map")
        {
            go = Map;
        }
        else if(sceneName == "Game")
        {
            go = Game;
        }

        return go;
    }


    public void OnStartLoadScene()
    {
        GameObject go = GetCurObject(GameController.currentSceneName);
        if (go)
        {
            EffectProc proc = FxManager.GetEffectProc(go);
            // Clearing first drops a fade that is still running, so the new fade is not fought by
            // an old one.
            proc.ClearEffects();

            proc.AddEffect(new FxAudioVolume(go, 1.0f) { from = 1, to = 0 });
            proc.AddEffect(new FxTurnActive(go, 0f) { active = false });
            proc.UpdateEffects(0);
        }
    }

    public void OnCompleteLoadScene(string sceneName)
    {
        GameObject go = GetCurObject(sceneName);
        if (go)
        {
            // The holder is activated before its fade-in is queued, so it is live while the volume
            // rises.
            go.SetActive(true);

            EffectProc proc = FxManager.GetEffectProc(go);
            proc.ClearEffects();
            proc.AddEffect(new FxAudioVolume(go, 1.0f) { from = 0, to = 1 });
            proc.UpdateEffects(0);
        }
    }
}
