// Stand-in for UnityEngine.Audio's AudioMixer (Unity is not on this machine): keeps the exposed parameters'
// values; GetFloat answers false for a parameter never set.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
