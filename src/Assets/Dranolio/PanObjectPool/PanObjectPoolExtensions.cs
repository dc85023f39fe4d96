/*
 * Extension forms of PanObjectPoolManager's Spawn and Recycle, so a prefab component spawns itself
 * with prefab.Spawn() and an instance goes back with obj.Recycle().
 */
using UnityEngine;

namespace Assets.Dranolio.PanObjectPool
{
    /// <summary>
    /// Spawn and Recycle on components, through PanObjectPoolManager.
    /// </summary>
    public static class PanObjectPoolExtensions
    {
        /// <summary>
        /// With a null parent and position, the instance goes to the scene root at the prefab's
        /// local position.
        /// </summary>
        public static T Spawn<T>(this T prefab) where T : Component
        {
            return PanObjectPoolManager.Spawn(prefab, null, null);
        }

        public static T Spawn<T>(this T prefab, Transform parent) where T : Component
        {
            return PanObjectPoolManager.Spawn(prefab, parent, null);
        }

        public static T Spawn<T>(this T prefab, Transform parent, Vector3 position) where T : Component
        {
            return PanObjectPoolManager.Spawn(prefab, parent, position);
        }

        public static void Recycle<T>(this T obj) where T : Component
        {
            PanObjectPoolManager.Recycle(obj);
        }
    }
}
