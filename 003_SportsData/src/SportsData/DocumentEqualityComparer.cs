/*
 * Treats two documents as equal when their hash codes match, using _id when present and Type
 * otherwise, for hash sets of documents.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SportsData
{
	public class DocumentEqualityComparer : IEqualityComparer<Document>
	{
		public int GetHashCode(Document obj)
		{
			if (obj._id != null)
			{
				return obj._id.GetHashCode();
			}
			return obj.Type.GetHashCode();
		}

		public bool Equals(Document a, Document b)
		{
			return GetHashCode(a) == GetHashCode(b);
		}
	}
}
