// Stand-in for Unity's Animator: parameters and played states; a host-made AnimatorController sends animation events.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    // Host-side controller: when a parameter is set to a new value (or a trigger/state is played), the
    // event function is sent to the Animator's GameObject after the delay. `value` null matches any value.
    public class AnimatorController : RuntimeAnimatorController
    {
        internal readonly List<(string key, string function, float delay, object value)> events = new List<(string, string, float, object)>();
        public AnimatorController On(string paramOrState, string function, float delaySeconds = 0, object value = null)
        {
            events.Add((paramOrState, function, delaySeconds, value));
            return this;
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1;

        void Set(string name, object value, bool always)
        {
            bool changed = !parameters.TryGetValue(name, out var old) || !Equals(old, value);
            parameters[name] = value;
            if (changed || always) Fire(name, value);
        }
        void Fire(string key, object value)
        {
            if (!(runtimeAnimatorController is AnimatorController c)) return;
            foreach (var e in c.events)
                if (e.key == key && (e.value == null || Equals(e.value, value)) && speed > 0)
                {
                    var fn = e.function; int run = runs;
                    Host.Schedule(e.delay / speed, () => { if (onNow && run == runs) go.SendMessage(fn); });
                }
        }
        T Get<T>(string name) => parameters.TryGetValue(name, out var v) && v is T t ? t : default;

        public void SetBool(string name, bool value) => Set(name, value, false);
        public bool GetBool(string name) => Get<bool>(name);
        public void SetFloat(string name, float value) => Set(name, value, false);
        public float GetFloat(string name) => Get<float>(name);
        public void SetTrigger(string name) => Set(name, true, true);
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Fire(stateName, null);
        // Switching the object on starts the controller's default state, keyed "Entry".
        void OnEnable() => Fire("Entry", null);
        // Switching the object off stops the playing clip, so its pending events never come.
        int runs;
        void OnDisable() => runs++;
    }
}
