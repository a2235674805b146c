// Stand-in: record streams as real COM objects, runtime wrappers around a small native IUnknown.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.InteropServices;
	using System.Xml.Linq;

	/// <summary>Makes stream COM objects and maps them back to their record stream.</summary>
	internal static class VaultStream
	{
		private static readonly Guid m_iidUnknown = new Guid("00000000-0000-0000-C000-000000000046");
		private static readonly QueryInterfaceProc m_queryInterface = QueryInterface;
		private static readonly RefCountProc m_addRef = AddRef;
		private static readonly RefCountProc m_release = Release;
		private static readonly Dictionary<IntPtr, int> m_refs = new Dictionary<IntPtr, int>();
		private static readonly Dictionary<IntPtr, string[]> m_targets = new Dictionary<IntPtr, string[]>();
		private static readonly Dictionary<IntPtr, object> m_wrappers = new Dictionary<IntPtr, object>();
		private static IntPtr m_vtable;

		/// <summary>A new COM object standing for the named stream of a record.</summary>
		internal static object Open(string id, string name)
		{
			lock (m_refs)
			{
				if (m_vtable == IntPtr.Zero)
				{
					m_vtable = Marshal.AllocHGlobal(3 * IntPtr.Size);
					Marshal.WriteIntPtr(m_vtable, 0, Marshal.GetFunctionPointerForDelegate(m_queryInterface));
					Marshal.WriteIntPtr(m_vtable, IntPtr.Size, Marshal.GetFunctionPointerForDelegate(m_addRef));
					Marshal.WriteIntPtr(m_vtable, 2 * IntPtr.Size, Marshal.GetFunctionPointerForDelegate(m_release));
				}
				IntPtr unknown = Marshal.AllocHGlobal(IntPtr.Size);
				Marshal.WriteIntPtr(unknown, m_vtable);
				m_refs[unknown] = 1;
				m_targets[unknown] = new[] { id, name };
				object wrapper = Marshal.GetObjectForIUnknown(unknown);
				m_wrappers[unknown] = wrapper;
				Release(unknown);
				return wrapper;
			}
		}

		/// <summary>The stream element of the record behind a stream object, made when missing if create.</summary>
		internal static XElement Element(object stream, XDocument doc, bool create)
		{
			string[] target;
			lock (m_refs)
			{
				target = m_wrappers.Where(w => ReferenceEquals(w.Value, stream)).Select(w => m_targets[w.Key]).FirstOrDefault();
			}
			if (target == null)
			{
				throw new COMException("Not a vault stream.", unchecked((int)0x80070057));
			}
			XElement rec = VaultStore.ById(doc, target[0]);
			XElement el = rec?.Elements("stream").FirstOrDefault(s => (string)s.Attribute("name") == target[1]);
			if (el == null && create && rec != null)
			{
				el = new XElement("stream", new XAttribute("name", target[1]));
				rec.Add(el);
			}
			return el;
		}

		private static int QueryInterface(IntPtr self, ref Guid iid, out IntPtr ppv)
		{
			if (iid == m_iidUnknown)
			{
				AddRef(self);
				ppv = self;
				return 0;
			}
			ppv = IntPtr.Zero;
			return unchecked((int)0x80004002);
		}

		private static uint AddRef(IntPtr self)
		{
			lock (m_refs)
			{
				return (uint)++m_refs[self];
			}
		}

		private static uint Release(IntPtr self)
		{
			lock (m_refs)
			{
				int count = --m_refs[self];
				if (count == 0)
				{
					m_refs.Remove(self);
					m_targets.Remove(self);
					m_wrappers.Remove(self);
					Marshal.FreeHGlobal(self);
				}
				return (uint)count;
			}
		}
	}
}
