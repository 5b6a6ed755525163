using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>
	/// What the prefabs would hold, where more than one part's tests build the same object.
	/// </summary>
	public static class Fixtures
	{
		/// MainGUI's count labels as its prefab holds them: each in a frame inside its badge (which
		/// has an animator). The screen shows and hides a badge through label.transform.parent.parent,
		/// so a label wired straight under MainGUI would hide the whole screen.
		public static void MainGuiBadges(MainGUI main)
		{
			foreach (FieldInfo f in typeof(MainGUI).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(UILabel)))
			{
				var badge = new GameObject(f.Name + "Badge");
				badge.transform.parent = main.transform;
				badge.AddComponent<Animator>();
				var frame = new GameObject("Frame");
				frame.transform.parent = badge.transform;
				var label = new GameObject(f.Name);
				label.transform.parent = frame.transform;
				f.SetValue(main, label.AddComponent<UILabel>());
			}
		}
	}
}
