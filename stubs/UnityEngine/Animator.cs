// Stand-in for the engine's Animator: keeps the parameters the code sets, readable back.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, int> m_Integers = new Dictionary<string, int>();

		public void SetInteger(string name, int value) { m_Integers[name] = value; }
		public int GetInteger(string name) { int value; return m_Integers.TryGetValue(name, out value) ? value : 0; }
	}
}
