/*
 * Extension returning every descendant GameObject at any depth, not only direct children, while
 * excluding the object's own transform.
 */
using System.Linq;
using UnityEngine;

public static class GameObjectExtensions
{
    public static GameObject[] GetChildren(this GameObject self, bool includeInactive = false)
    {
        return self.GetComponentsInChildren<Transform>(includeInactive)
                .Where(c => c != self.transform)
                .Select(c => c.gameObject)
                .ToArray();
    }
}
