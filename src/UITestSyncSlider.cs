/*
 * Copies the slider's current value into a text label every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITestSyncSlider : MonoBehaviour
{
    public Text text;
    public Slider slider;

    void Update()
    {
        text.text = slider.value.ToString();
    }
}
