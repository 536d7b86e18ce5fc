/*
 * Fills the static delegate fields of a type in this assembly by resolving metadata tokens in its
 * manifest module.
 */
using CO5sEPhCP6SpH4XhV2;
using System;
using System.Reflection;

namespace Reflect
{
	internal class DelegateProxyBinder
	{
		public DelegateProxyBinder()
		{
			NJOADhoFiIhdt67r9V.sa7jdiBzrxqf8();
		}

		static DelegateProxyBinder()
		{
			NJOADhoFiIhdt67r9V.sa7jdiBzrxqf8();
			ManifestModule = typeof(DelegateProxyBinder).Assembly.ManifestModule;
		}

		internal static Module ManifestModule;

		internal static void BindProxyDelegates(int typeToken)
		{
			// For example, typeToken 5 resolves token 0x02000005. Each field's token plus
			// 0x06000000 is resolved as a method, and a delegate of the resolved type bound to it
			// is stored in that static field.
			Type proxyType = ManifestModule.ResolveType(0x02000000 + typeToken);
			foreach (FieldInfo field in proxyType.GetFields())
			{
				MethodInfo method = (MethodInfo)ManifestModule.ResolveMethod(field.MetadataToken + 0x06000000);
				field.SetValue(null, Delegate.CreateDelegate(proxyType, method));
			}
		}

		internal delegate void ObjectHandler(object o);
	}
}
