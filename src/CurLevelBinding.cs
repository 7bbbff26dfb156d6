using UnityEngine;

public class CurLevelBinding : MonoBehaviour
{
    public int level;
    public bool turn = true;

    // Start is called before the first frame update

    private void Start()
    {
        // Evaluated once; turn shows at level or above, else below.
        if (turn) gameObject.SetActive(GameSave.inst.currentLevel >=
            level);
        else
            gameObject.SetActive(GameSave.inst.currentLevel < level);
    }
}
