/*
 * Collects numeric statistics: each Stat folds incoming values into its current value with its
 * combining function, and Statistic passes a value sent under an event id to every Stat added
 * under that id. Stats are also indexed by name, so a name can be used once, while one id may feed
 * many stats. Load, Save, Reset and Clear act on every named stat, and only non-temporary stats go
 * to or come from PlayerData.
 */
namespace Exp
{
    using System;
    using System.Collections.Generic;

    using UnityEngine;

    // Сбор статистики
    public class Statistic
    {
        /// <summary>
        /// Maps an event id to the stats it feeds; a list is created by the first AddStat for that
        /// id.
        /// </summary>
        private Dictionary<string, List<Stat>> _dicStatID = new Dictionary<string, List<Stat>>();
        /// <summary>
        /// Name index used for lookups, callbacks and the bulk Load, Save, Reset and Clear calls.
        /// </summary>
        private Dictionary<string, Stat> _stats = new Dictionary<string, Stat>();

        public Stat AddStat(string id, Stat stat)
        {
            var l = SafeGetStats(id);
            l.Add(stat);

            // A duplicate name makes Dictionary.Add throw, and by then the stat is already in the
            // id's list.
            _stats.Add(stat.name, stat);

            return stat;
        }

        public void SendVar(string id, float val)
        {
            var list = GetStats(id);
            // Ids with no stats are ignored.
            if (list == null)
                return;

            // Each stat applies its own function, e.g. sending 2 turns a Summ stat at 3 into 5,
            // while a Max stat at 7 stays 7.
            for (int i = 0, n = list.Count; i < n; ++i)            
               list[i].Inc(val);            
        }

        public void Load()
        {

            foreach (var s in _stats.Values)
                s.Load();
        }

        public void Save()
        {
            foreach (var s in _stats.Values)
                s.Save();
        }

        public void Reset()
        {
            foreach (var s in _stats.Values)
                s.Reset();           
        }

        public void Clear()
        {
            foreach (var s in _stats.Values)
                s.Clear();

        }

        public float GetStatValue(string statName)
        {
            var stat = GetStatByName(statName);
            // Unknown names read as 0, not as any stat's default.
            return stat != null ? stat.curVal : 0;
        }

        public Stat GetStatByName(string statName)
        {
            Stat stat = null;            
            return _stats.TryGetValue(statName, out stat) ? stat : null;
        }

        public void RegisterCallback(string statName, Action<float> callback)
        {
            var stat = GetStatByName(statName);
            if (stat != null)
            {
                // The callback receives the new value; an unknown name does nothing.
                stat.OnChange += callback;
            }
        }

        public void UnregisterCallback(string statName, Action<float> callback)
        {
            var stat = GetStatByName(statName);
            if (stat != null)
            {
                stat.OnChange -= callback;
            }
        }

        #region Internal
        private List<Stat> GetStats(string id)
        {
            List<Stat> l = null;
            return _dicStatID.TryGetValue(id, out l) ? l : null;
        }

        private List<Stat> SafeGetStats(string id)
        {
            var l = GetStats(id);
            if (l == null)
            {
                l = new List<Stat>();
                _dicStatID.Add(id, l);
            }

            return l;
        }
        #endregion
    }

    public class Stat
    {
        /// <summary>
        /// Takes the current value and the incoming one, and returns the new current value.
        /// </summary>
        public delegate float StatDelegate(float oldVal, float newVal);

        private float _curValue;

        /// <summary>
        /// Raised with the new value when curVal changes, and by every Reset call.
        /// </summary>
        public Action<float> OnChange;

        public Stat(string name, StatDelegate func, bool temporary = true, float defVal = 0)
        {
            this.name = name;
            this.defaultVal = defVal;
            this._curValue = defVal;
            this.func = func;            
            this.temporary = temporary;
        }

        public StatDelegate func { get; private set; }
        public float defaultVal { get; private set; }
        public string name { get; private set; }
        public bool temporary { get; private set; }
        public float curVal
        {
            get { return _curValue; }
            private set
            {
                // Assigning an equal value raises no OnChange.
                if (_curValue == value)
                    return;

                _curValue = value;

                if (OnChange != null)
                    OnChange(_curValue);
            }
        }

        public void Inc(float val)
        {
            curVal = func(curVal, val);
        }

        public void Reset()
        {
            // Non-temporary stats keep their value through Reset, but OnChange fires either way,
            // bypassing the equality check.
            if (temporary)
            {
                _curValue = defaultVal;                
            }

            if (OnChange != null) OnChange(_curValue);
        }

        public void Clear()
        {
            // Unlike Reset, this restores the default for temporary and non-temporary stats and
            // notifies only on an actual change.
            curVal = defaultVal;
        }

        public void Load()
        {
            // The stat name is the PlayerData key, with defaultVal passed as the fallback.
            if (temporary)
                return;

            curVal = PlayerData.GetFloat(name, defaultVal);
        }

        public void Save()
        {            
            if (temporary)
                return;

            PlayerData.SetFloat(name, curVal);
        }

        // Статические функции
        public static float Min(float oldVal, float newVal)
        {
            return Mathf.Min(oldVal, newVal);
        }

        public static float Max(float oldVal, float newVal)
        {
            return Mathf.Max(oldVal, newVal);
        }

        public static float Summ(float oldVal, float newVal)
        {
            return oldVal + newVal;
        }

        /// <summary>
        /// Keeps the latest value, e.g. 4 then 9 gives 9.
        /// </summary>
        public static float Replace(float oldVal, float newVal) { return newVal; }
    }
}
