// Stand-in: vault interop reference collection.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	using System.Collections.Generic;
	using System.IO;
	using System.Text.RegularExpressions;

	/// <summary>A list of references of one record.</summary>
	public class AMLinkReferenceCollection : AMLinkObject
	{
		internal readonly List<IAMLinkReference> m_items = new List<IAMLinkReference>();

		public void Add(IAMLinkReference reference)
		{
			m_items.Add(reference);
		}

		/// <summary>First reference whose display or target file name matches the wildcard, else null.</summary>
		public AMLinkReference GetByWildcardName(string pattern, bool caseSensitive)
		{
			Regex rx = new Regex("^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$",
				caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
			foreach (IAMLinkReference item in m_items)
			{
				string target = item.Target == null ? null : Path.GetFileName(item.Target.FileLocation);
				if ((item.DisplayName != null && rx.IsMatch(item.DisplayName)) || (target != null && rx.IsMatch(target)))
				{
					return item as AMLinkReference;
				}
			}
			return null;
		}
	}
}
