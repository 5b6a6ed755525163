/*
 * Scene component exposing a TextMesh slot; its Start and Update do nothing.
 */
using UnityEngine;

public class DebugTile : MonoBehaviour
{
	[SerializeField] public TextMesh textPos;

	void Start()
	{
	
	}

	void Update()
	{
	
	}
}
