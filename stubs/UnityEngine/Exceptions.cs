// Stand-in for the Unity engine: MissingReferenceException (access to a destroyed object).
using System;

namespace UnityEngine
{
	public class MissingReferenceException : Exception
	{
		public MissingReferenceException() { }
		public MissingReferenceException(string message) : base(message) { }
	}
}
