// Stand-in for small UnityEngine enums and UnityException.
using System;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public enum PrimitiveType
	{
		Sphere
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}
}
