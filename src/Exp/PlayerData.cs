namespace Exp
{
    using System;
    using System.Collections.Generic;

    using UnityEngine;

    /// <summary>
    /// Persistent float values by name (PlayerPrefs, key "pd_" + name), with listeners per name that hear every
    /// new value. Persistent stats and booster counts (ItemManager.ToStr) live here.
    /// </summary>
    public static class PlayerData
    {
        private const string Prefix = "pd_";

        private static Dictionary<string, Action<float>> _listeners = new Dictionary<string, Action<float>>();

        public static float GetFloat(string name, float def)
        {
            return PlayerPrefs.GetFloat(Prefix + name, def);
        }

        public static void SetFloat(string name, float value)
        {
            PlayerPrefs.SetFloat(Prefix + name, value);

            Action<float> callback;
            if (_listeners.TryGetValue(name, out callback) && callback != null)
                callback(value);
        }

        public static void Register(string name, Action<float> callback)
        {
            Action<float> cur;
            _listeners.TryGetValue(name, out cur);
            _listeners[name] = cur + callback;
        }

        public static void Unregister(string name, Action<float> callback)
        {
            Action<float> cur;
            if (_listeners.TryGetValue(name, out cur))
                _listeners[name] = cur - callback;
        }
    }
}
