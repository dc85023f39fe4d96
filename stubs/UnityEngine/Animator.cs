// Stand-in for Unity's UnityEngine.Animator: keeps its integer parameters, the state last played and its speed; animates nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<string, int> _ints = new Dictionary<string, int>();

        public float speed { get; set; } = 1f;

        /// <summary>The state last played.</summary>
        internal string State { get; private set; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            State = stateName;
        }

        public void SetInteger(string name, int value)
        {
            _ints[name] = value;
        }
    }
}
