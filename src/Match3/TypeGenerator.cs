using System.Collections.Generic;

namespace Match3
{
    /// <summary>
    /// Picks piece type ids at random, each with its own weight.
    /// </summary>
    public class TypeGenerator
    {
        readonly List<int> _types = new List<int>();
        readonly List<int> _chances = new List<int>();
        int _total;

        public void Clear()
        {
            _types.Clear();
            _chances.Clear();
            _total = 0;
        }

        /// <summary>
        /// Adds a type with its weight; a weight of zero or less is never picked.
        /// </summary>
        public void Add(int type, int chance)
        {
            if (chance < 0)
                chance = 0;
            _types.Add(type);
            _chances.Add(chance);
            _total += chance;
        }

        /// <summary>
        /// Types 0..count-1, all with the same weight.
        /// </summary>
        public void SetDefault(int count)
        {
            Clear();
            for (int type = 0; type < count; type++)
                Add(type, 1);
        }

        /// <summary>
        /// Returns a weighted random type, or -1 when nothing can be picked.
        /// </summary>
        public int Generate()
        {
            if (_total <= 0)
                return -1;

            int value = UnityEngine.Random.Range(0, _total);
            for (int k = 0; k < _types.Count; k++)
            {
                value -= _chances[k];
                if (value < 0)
                    return _types[k];
            }
            return _types[_types.Count - 1];
        }
    }
}
