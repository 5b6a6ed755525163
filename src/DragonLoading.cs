using UnityEngine;

/// <summary>
/// Holds only the prefab path for the loading animation.
/// </summary>
public class DragonLoading : MonoBehaviour
{
	
	public const string PF = "Prefab/Item/DragonLoading";
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
