/*
 * Collects a component's descendant GameObjects, leaving out the component's own object. Also
 * finds the first object in its hierarchy, itself included, whose name matches exactly; with no
 * match the search returns null.
 */
using System.Linq;
using UnityEngine;

public static class ComponentExtensions
{
    /// <summary>
    /// Declared without this, so it is called as ComponentExtensions.GetChildren(component) rather
    /// than as an extension.
    /// </summary>
    public static GameObject[] GetChildren(Component self, bool includeInactive = false)
    {
        return self.GetComponentsInChildren<Transform>(includeInactive)
            .Where(c => c != self.transform)
            .Select(c => c.gameObject)
            .ToArray();
    }

    public static GameObject FindDeep(this Component self, string name, bool includeInactive = false)
    {
        var transforms = self.GetComponentsInChildren<Transform>(includeInactive);
        foreach (var t in transforms)
        {
            if (t.name == name)
            {
                return t.gameObject;
            }
        }
        return null;
    }
}
