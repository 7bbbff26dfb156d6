/*
 * Shows a named statistic's value in the attached label. It reads the value once at Start and
 * updates it through a statistic callback registered while the component is enabled. The virtual
 * methods let subclasses change the formatting or timing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITextStat : MonoBehaviour
{
    private Text label;
    public string statName;

    public string text
    {
        // Without a label, reads return an empty string and writes do nothing.
        get { return label != null ? label.text : string.Empty; }
        set
        {
            if (label != null)
                label.text = value;
        }
    }

    void Awake()
    {
        if (label == null)
            label = GetComponent<Text>();
    }

    protected virtual void Start()
    {
        RefreshLabel(GameStatistic.inst.GetStatValue(statName));
    }

    void OnDisable()
    {
        GameStatistic.inst.UnregisterCallback(statName, RefreshLabel);
    }

    protected virtual void OnEnable()
    {
        GameStatistic.inst.RegisterCallback(statName, RefreshLabel);
    }

    protected virtual void RefreshLabel(float value)
    {
        text = value.ToString();
    }
}
