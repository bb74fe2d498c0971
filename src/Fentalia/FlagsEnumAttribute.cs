/*
 * Inspector attribute that carries an enum type and nothing else.
 */
using UnityEngine;
using System;


namespace Fentalia
{
	public class FlagsEnumAttribute : PropertyAttribute
	{
		public FlagsEnumAttribute(Type enumType )
		{
			EnumType = enumType;
		}

		public Type EnumType;
	}
}
