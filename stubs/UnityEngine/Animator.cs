// Stand-in for Unity's UnityEngine.Animator: keeps its parameters, the state last played per layer and its speed; animates nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly string _name;

        internal AnimatorStateInfo(string name, float normalizedTime)
        {
            _name = name;
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; }

        public bool IsName(string name)
        {
            return _name != null && _name == name;
        }
    }

    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
        private readonly Dictionary<int, AnimatorStateInfo> _states = new Dictionary<int, AnimatorStateInfo>();

        public float speed { get; set; } = 1f;

        /// <summary>Plays the named state on the layer (-1 = layer 0); normalizedTime -Infinity keeps 0.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            _states[layer < 0 ? 0 : layer] = new AnimatorStateInfo(stateName, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info;
            return _states.TryGetValue(layerIndex, out info) ? info : default(AnimatorStateInfo);
        }

        public void SetInteger(string name, int value)
        {
            _ints[name] = value;
        }

        public int GetInteger(string name)
        {
            int value;
            return _ints.TryGetValue(name, out value) ? value : 0;
        }
    }
}
