// Stand-in of the Unity engine: the exception Unity throws on using a destroyed object.
using System;

namespace UnityEngine
{
	public class MissingReferenceException : SystemException { }
}
