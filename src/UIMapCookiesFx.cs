/*
 * Splits the child Images into groups of map "cookies", one group per level button, keyed by the
 * button's indexLevel minus one. Groups of levels already passed are hidden at start. When MapUI
 * raises its new-level trigger, the matching group reappears and each cookie plays a staggered
 * chain of gravity, rotation and fade effects, sometimes with a particle system attached.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Fx;


public class UIMapCookiesFx: MonoBehaviour
{
    public Transform levels;

    public Transform CoociPrefabPS;

    public float chancePS = 0.5f;


    class LevelCooki
    {
        public Transform levelBtn;
        public List<GameObject> cookies;
    }

    Dictionary<int, LevelCooki> dicLevels = new Dictionary<int, LevelCooki>();

    // Use this for initialization
    void Start()
    {
        MapUI.current.OnNewLevelTriger += OnNewLevel;

        Image[] ims = GetComponentsInChildren<Image>();
        for (int i = 0; i < levels.childCount; i++)
        {
            List<GameObject> cookies = new List<GameObject>();

            Transform level = levels.GetChild(i);
            for (int j = 0; j < ims.Length; j++)
            {
                if (ims[j] == null)
                    continue;

                Transform cooki = ims[j].transform;
                if (cooki.position.y < level.position.y)
                {
                    // Nulling the entry claims this image, so each image joins only the first
                    // level, in child order, that it lies below.
                    ims[j] = null;
                    cookies.Add(cooki.gameObject);
                }
            }

            if (cookies.Count > 0)
            {
                // The list is sorted by ascending world y, so the lowest cookie comes first and
                // gets the shortest delay.
                cookies.Sort((tr1, tr2) => tr1.transform.position.y.CompareTo(tr2.transform.position.y));
                LevelCooki lvlCooki = new LevelCooki()
                {
                    cookies = cookies,
                    levelBtn = level
                };
                // The key is indexLevel - 1, which is why OnNewLevel(level) looks up level - 1;
                // two buttons with the same indexLevel would make Add throw.
                dicLevels.Add(level.GetComponent<UIMapLevel>().indexLevel - 1, lvlCooki);
            }
        }

        // new level hide matching cooki
        int curLevelIndex = GameSave.inst.currentLevel;
        foreach (KeyValuePair<int, LevelCooki> lvlParir in dicLevels)
        {
            // With current level 5, keys 0 to 4 are hidden, which are the buttons with indexLevel
            // 1 to 5.
            if (lvlParir.Key < curLevelIndex)
            {
                foreach (GameObject cooki in lvlParir.Value.cookies)
                {
                    cooki.SetActive(false);
                }
            }
        }


    }

    void ShowFx(GameObject go, float delay, float dir)
    {
        float duration = 1f;
        go.SetActive(true);

        // Random.value lies in [0, 1], so chancePS 0.5 attaches particles about half the time, 0
        // never, and anything above 1 always.
        if (CoociPrefabPS != null && chancePS > Random.value)
        {
            Transform ps = Instantiate(CoociPrefabPS);
            ps.GetComponent<ParticleSystem>().startDelay = delay;
            ps.SetParent(go.transform, false);
        }


        EffectProc ep = FxManager.GetEffectProc(go);
        // The plain Effect takes the delay; each effect added after it is flagged isNext and lasts
        // duration.
        ep.AddEffect(new Effect(go, delay));
        // Launch speed is 1.4 to 7 sideways in dir and 3.5 to 7 upward, pulled down by a gravity
        // of 9.
        ep.AddEffect(new UIGravityFx(go, duration) {
            velocity = new Vector2(dir * Random.Range(0.2f, 1.0f), Random.Range(0.5f, 1.0f)) * 7f,
            gravity = Vector2.down * 9,
            isNext = true
        });
        ep.AddEffect(new FxRotateTo(go, duration)
        {
            to = Vector3.forward * Random.Range(-360f, 360f),
            isNext = true
        });
        ep.AddEffect(new UIImageFadeFx(go, duration)
        {
            alphaMin = 0,
            alphaMax = 1,
            isNext = true,
            transitionFunction = Transitions.easeIn

        });
    }

    public void OnNewLevel(int level)
    {
        LevelCooki lvlCooki;
        if (dicLevels.TryGetValue(level - 1, out lvlCooki))
        {
            float delay = 0;
            foreach (GameObject cooki in lvlCooki.cookies)
            {
                // A cookie left of the button flies left (-1); otherwise it flies right.
                var fdir = lvlCooki.levelBtn.position.x > cooki.transform.position.x ? -1 : 1;
                ShowFx(cooki, delay, fdir);
                // Each cookie starts 0.05 after the previous one, so the third in sorted order
                // starts at 0.1.
                delay += 0.05f;
            }
        }
    }
}
