/*
 * Internal value struct that pairs a reflected MemberInfo with its Type and an IsField flag
 * telling fields apart from properties.
 */
using System;
using System.Reflection;

namespace LitJson
{
	internal struct PropertyMetadata
	{
		public MemberInfo Info;
		public bool       IsField;
		public Type       Type;
	}
}
