/*
 * Serializable classes matching the friends JSON: a user list, each with name, id and nested
 * picture url and silhouette flag.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Data
{
	public List<UserData> data;
}

[System.Serializable]
public class UserData
{
	public string name;
	public string id;
	public Picture picture;
}

[System.Serializable]
public class Picture
{
	public PictData data;
}

[System.Serializable]
public class PictData
{
	public string	url;
	public bool		is_silhouette;
}
