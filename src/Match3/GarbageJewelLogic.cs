using UnityEngine;

namespace Match3 {
    /// <summary>
    /// Chooses garbage bricks for new pieces: with probability chance a brick, a two-hit one
    /// (type 10) with probability randTwo, else a one-hit one (type 9). Match3Logic spawns it
    /// only while bricks make up less than maxPercent of the pieces.
    /// </summary>
    public class GarbageJewelLogic {
        public float maxPercent;
        float chance;
        float randTwo;

        public GarbageJewelLogic(LevelManager.GarbageElemData data) {
            chance = data.chance;
            randTwo = data.randTwo;
            maxPercent = data.max_per;
        }

        /// <summary>
        /// A brick type, or -1 for no garbage this time.
        /// </summary>
        public int GetRandomGarbage() {
            if (Random.value >= chance) {
                return -1;
            }
            return Random.value < randTwo ? Algorithm.JEWEL_BRICK2_TYPE : Algorithm.JEWEL_BRICK_TYPE;
        }
    }
}
