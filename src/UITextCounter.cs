/*
 * Keeps a label in step with one named game statistic and animates changes. Statistic callbacks
 * only store the new value. The next Update turns that value into an eased counter effect and
 * replaces any running effect. The callback is registered while the component is enabled, and each
 * re-enable after the first Start repeats the Start logic.
 */
using Fx;
using UnityEngine;
using UnityEngine.UI;

public class UITextCounter : MonoBehaviour
{
    private Text label;

    public float timeFx = 0.2f;

    private int curValue = -1;

    private EffectProc effects;

    public string statName;

    public bool playOnStart;

    private bool isStarted;

    void Awake()
    {
        if (label == null)
            label = GetComponent<Text>();
        // Adding a processor when none is attached means Update always has one to queue effects
        // on.
        effects = GetComponent<EffectProc>();

        if (effects == null)
            effects = gameObject.AddComponent<EffectProc>();
    }

    void Start()
    {
        if (playOnStart)
        {
            // Starting from "0" makes the first value count up from zero rather than appear at
            // once.
            label.text = "0";
            RefreshLabel(GameStatistic.inst.GetStatValue(statName));
        }
        else
            label.text = GameStatistic.inst.GetStatValue(statName).ToString();

        isStarted = true;
    }

    void OnDisable()
    {
        GameStatistic.inst.UnregisterCallback(statName, RefreshLabel);
    }

    private void OnEnable()
    {
        GameStatistic.inst.RegisterCallback(statName, RefreshLabel);

        if (isStarted)
            Start();
    }

    /// <summary>
    /// A negative value is never animated; -1 means nothing is pending, so a change to zero is shown.
    /// </summary>
    void Update()
    {
        if (curValue >= 0)
        {
            effects.ClearEffects();
            var f = new UICounterFx(label, timeFx, curValue);
            f.transitionFunction = Fx.Transitions.easeOut;
            effects.AddEffect(f);
            curValue = -1;
        }
    }

    void RefreshLabel(float value)
    {
        // The cast truncates, so 3.9 is shown as 3.
        curValue = (int) value;
    }
}
