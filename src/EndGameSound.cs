/*
 * Switches music when a level ends. A singleton takes its clips through Sounds.ReplaceFromFile,
 * and while enabled it listens to the current level's all-requirements-complete event and to its
 * m3Logic's end-game and resume events. Each handler uses the SceneMusic component on the same
 * object. It fades the main music out and plays the matching clip on otherMusicSource, or on
 * resume fades that source out and has PlayLevelMusic restart the level track. OnLevelComplete and
 * OnLevelFail are public entry points for the final jingles.
 */
using UnityEngine;

public class EndGameSound : MonoBehaviour
{
    public static EndGameSound inst { get; private set; }

    public AudioClip preLevelComplitedClip;
    public AudioClip turnsOutClip;
    public AudioClip levelCompleteClip;
    public AudioClip levelFailClip;

    public AudioSource otherMusicSource;

    SceneMusic _playList;

    void Awake()
    {
        if (inst != null) // на тот случай, если объект как-то будет создан второй раз (например, при перезагрузке уровня)
            return;
        inst = this;
        // SceneMusic must sit on this object, because every handler below goes through _playList.
        _playList = GetComponent<SceneMusic>();
        preLevelComplitedClip = Sounds.ReplaceFromFile(preLevelComplitedClip);
        levelCompleteClip = Sounds.ReplaceFromFile(levelCompleteClip);
        levelFailClip = Sounds.ReplaceFromFile(levelFailClip);
        turnsOutClip = Sounds.ReplaceFromFile(turnsOutClip);
    }
    void OnEnable()
    {
        // Handlers are attached only if a level exists when this component is enabled, and
        // OnDisable detaches the same ones.
        if (Level.current)
        {
            Level.current.OnCompleteAllReq += OnPreLevelComplete;
            var m3 = Level.current.m3Logic;
            if (m3)
            {
                m3.EndGameEvent += OnTurnsOut;
                m3.ResumeGameEvent += OnResumeGame;
            }
        }
    }

    void OnDisable()
    {
        if (Level.current)
        {
            Level.current.OnCompleteAllReq -= OnPreLevelComplete;
            var m3 = Level.current.m3Logic;
            if (m3)
            {
                m3.EndGameEvent -= OnTurnsOut;
                m3.ResumeGameEvent -= OnResumeGame;
            }
        }
    }

    void OnPreLevelComplete()
    {
        GameSfx.LevelCompletePhase1();
        // The main music fades out while the jingle starts at full volume on the separate source
        // and then fades in, so the two overlap during the fade.
        _playList.FadeVolume();
        _playList.Play(otherMusicSource, preLevelComplitedClip);
    }

    void OnTurnsOut()
    {
        _playList.FadeVolume();
        _playList.Play(otherMusicSource, turnsOutClip);
    }
    void OnResumeGame()
    {
        _playList.AddFadeFx(otherMusicSource.gameObject, false);
        // PlayLevelMusic must also be on this object; it picks the level clip and restarts it on
        // the main source with a fade-in.
        GetComponent<PlayLevelMusic>().SelectLevelClip();
    }
    public void OnLevelComplete()
    {
        _playList.AddFadeFx(otherMusicSource.gameObject, false);
        // canFx false starts the complete clip at full volume with no fade-in, while the fail clip
        // below does fade in.
        _playList.Play(levelCompleteClip, canFx:false);
    }
    public void OnLevelFail()
    {
        _playList.AddFadeFx(otherMusicSource.gameObject, false);
        _playList.Play(levelFailClip);
    }
}
