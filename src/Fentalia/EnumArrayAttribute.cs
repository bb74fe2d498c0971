/*
 * Inspector attribute that stores an enum type and an IsLastElementMeansCount flag; it holds data
 * only, and the flag starts out false.
 */
using UnityEngine;

namespace Fentalia
{
	public class EnumArrayAttribute : PropertyAttribute
	{
        public EnumArrayAttribute(System.Type enumType)
		{
			EnumType = enumType;
		}

		public System.Type EnumType { get; set; }
		public bool IsLastElementMeansCount { get; set; }
	}
}
