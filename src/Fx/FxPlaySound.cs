/*
 * Target-less effect that runs any onComplete callback and then plays the named sound through
 * Sounds.inst when its time is up.
 */
using UnityEngine;

namespace Fx
{
    public class FxPlaySound : Effect
    {
        public FxPlaySound(float time, string soundName) : base(null, time)
        {
            _soundName = soundName;
        }

        protected override void OnComplete()
        {
            base.OnComplete();
            Sounds.inst.Play(_soundName);
        }

        private string _soundName;
        
    }
}
