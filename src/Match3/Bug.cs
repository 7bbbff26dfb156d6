using UnityEngine;

namespace Match3 {
    /// <summary>
    /// The ladybug on a jewel cell. It carries the colour of the jewel type it stands for and
    /// plays its walk when LadybugController moves it up a row.
    /// </summary>
    public class Bug : MonoBehaviour {
        /// <summary> Parts painted in the colour of the bug's type.</summary>
        public SpriteRenderer[] colorParts;

        /// <summary>
        /// Takes the colour of the jewel prefab of this type, so the bug and its destroy
        /// particles match the jewels it stands for.
        /// </summary>
        public void RefreshType(int type) {
            Color color = Spawner.inst.assets.GetPrefab("Jewel" + type).GetComponent<Jewel>().color;
            GetComponent<Jewel>().color = color;
            foreach (SpriteRenderer part in colorParts) {
                part.color = color;
            }
        }

        public void Move() {
            GetComponentInChildren<Animator>().SetTrigger("move");
        }
    }
}
