/*
 * Holds one global flag: Start sets it, Finish clears it.
 */
using UnityEngine;


public class ActionManager
{
	public static bool action { get; private set; }

    public static void Start()
    {
		action = true;
    }

    public static void Finish()
    {
		action = false;
    }
}
