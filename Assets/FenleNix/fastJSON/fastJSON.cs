/*
 * Declares a property accessor record and the string/object conversion delegates used by the JSON
 * code.
 */
using System;

namespace FenleNix.fastJSON
{
	internal struct Getters
	{
		public string Name;
		public Reflection.GenericGetter Getter;
		public Type propertyType;
	}

	public delegate string Serialize(object data);
	public delegate object Deserialize(string data);
}
