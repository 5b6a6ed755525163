/*
 * Mutable pair; the empty constructor leaves both fields at their defaults.
 */
using UnityEngine;

public class Pair<F, S>
{
	public F First;
	public S Second;
	
	public Pair()
	{
	}
	
	public Pair(F first, S second)
	{
		First = first;
		Second = second;
	}
}
