// Helper for the stand-ins outside the engine core: the live instances of a component type (cameras, colliders, bodies, joints), in creation order.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Components of type T register themselves when constructed; destroyed ones (== null) are dropped when listed,
    /// and the list is cleared when the engine is reset.
    /// </summary>
    internal static class Live<T> where T : Component
    {
        private static readonly List<T> Items = new List<T>();

        static Live()
        {
            Hosting.Engine.Resetting += () => Items.Clear();
        }

        public static void Add(T item)
        {
            Items.Add(item);
        }

        /// <summary>A snapshot of the instances not yet destroyed (inactive and disabled ones included).</summary>
        public static List<T> All()
        {
            Items.RemoveAll(c => c == null);
            return new List<T>(Items);
        }
    }
}
