/*
 * In-game debug panel. One slider sets Time.timeScale and another sets GameField.complexity. Its
 * buttons reload the editor scene, or the game scene for the current, next or previous level,
 * clearing ProcessDelay first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIEditGame : MonoBehaviour {

    public Text numLevelText;
    public Slider sliderComplexity;

    private void Start()
    {
        // The panel hides itself on its first Start, but the rest of Start still runs and loads
        // the slider from the field's complexity.
        gameObject.SetActive(false);

        var gf = FindObjectOfType<GameField>();
        sliderComplexity.value = gf.complexity;
    }

    public void SliderValueChanged(float value)
    {
        Time.timeScale = value;
    }

    public void DefSliderValueChanged(float value)
    {
        var gf = FindObjectOfType<GameField>();
        gf.complexity = value;
    }

    public void EditCurLevel()
    {
        GotoScene("EditorScene");
    }
    public void EditNextLevel()
    {
        LevelManager.inst.selectLevel++;
        GotoScene("Game");
    }
    public void EditPrevLevel()
    {
        LevelManager.inst.selectLevel--;
        GotoScene("Game");
    }
    public void EditReplayLevel()
    {
        GotoScene("Game");
    }
    public void GotoScene(string sceneName)
    {
        ProcessDelay.Clear();
        SceneManager.LoadScene(sceneName);
    }
}
