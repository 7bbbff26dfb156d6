using UnityEngine;
using Fx;

namespace Match3 {
    /// <summary>
    /// Special jewels: those the level lists in field.specials, and new jewels that become special
    /// with levelData.special.chance percent while the t_special goal is open. The editor keeps a
    /// disabled one, which only marks the listed jewels.
    /// </summary>
    public class SpecialController : MonoBehaviour {
        GameField gf;
        LevelManager.LevelData levelData;

        public void Init(GameField gf, LevelManager.LevelData data) {
            this.gf = gf;
            levelData = data;
            if (data.field.specials == string.Empty) {
                return;
            }
            foreach (string itr in data.field.specials.Split(' ')) {
                SetSpecial(int.Parse(itr), true);
            }
        }

        /// <summary>
        /// Marks or unmarks the jewel in cell idx; an empty cell is left alone.
        /// </summary>
        public void SetSpecial(int idx, bool value) {
            Jewel jewel = gf.GetJewel(idx);
            if (jewel == null || jewel.isSpecial == value) {
                return;
            }
            jewel.isSpecial = value;
            if (value) {
                FxManager.AddSpecial(jewel);
            } else {
                // Release drops the decorations; a bonus gets its own back.
                jewel.Release();
                if (jewel.isBonus) {
                    FxManager.AddBonus(jewel);
                }
            }
        }

        /// <summary>
        /// A special destroyed outside a match (bonus, booster) still counts for the goal.
        /// </summary>
        public void SpecialDestroyJewel(int itr) {
            Jewel jewel = gf.GetJewel(itr);
            if (jewel && jewel.isSpecial) {
                GameStatistic.SendVar(StatID.MatchSpecial);
                jewel.isSpecial = false;
            }
        }

        /// <summary>
        /// GameField.GetNewJewel sends this for every new jewel; only colour jewels can be special.
        /// </summary>
        void OnNewJewel(Jewel jewel) {
            if (!enabled || jewel.type >= Algorithm.JEWEL_DOWN_TYPE) {
                return;
            }
            if (GameStatistic.inst.GetStatValue("t_special") >= levelData.GetRequirementNeed("t_special")) {
                return;
            }
            if (Random.Range(0, 100) < levelData.special.chance) {
                jewel.isSpecial = true;
                FxManager.AddSpecial(jewel);
            }
        }
    }
}
