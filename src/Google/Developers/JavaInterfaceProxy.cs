/*
 * Abstract AndroidJavaProxy base constructed from a Java interface name.
 */
using UnityEngine;

namespace Google.Developers
{
	public abstract class JavaInterfaceProxy : AndroidJavaProxy {
		public JavaInterfaceProxy(string interfaceName) : base(interfaceName) {}
	}
}
