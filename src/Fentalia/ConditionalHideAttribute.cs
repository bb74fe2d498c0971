/*
 * Inspector attribute that stores data only: the name of a source field whose value governs the
 * marked member, a HideInInspector flag, an Inverse flag and an optional object. The constructors
 * differ only in which of these they set.
 */
using UnityEngine;
using System;

namespace Fentalia
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
	public class ConditionalHideAttribute : PropertyAttribute
	{
		public string ConditionalSourceField = string.Empty;
		/// <summary>
		/// No constructor sets this, so it stays empty unless it is assigned with named-argument
		/// syntax where the attribute is used.
		/// </summary>
		public string ConditionalSourceField2 = string.Empty;
		public bool HideInInspector = true;
		public bool Inverse;
		public object ObjectAttribute;


		/// <summary>
		/// Sets HideInInspector to false, overriding the field's initial value of true.
		/// </summary>
		public ConditionalHideAttribute(string conditionalSourceField)
		{
			ConditionalSourceField = conditionalSourceField;
			HideInInspector = false;
            Inverse = false;
        }


		public ConditionalHideAttribute(string conditionalSourceField, bool hideInInspector)
		{
			ConditionalSourceField = conditionalSourceField;
			HideInInspector = hideInInspector;
            Inverse = false;
        }

        public ConditionalHideAttribute(string conditionalSourceField, bool hideInInspector, bool inverse)
        {
            ConditionalSourceField = conditionalSourceField;
            HideInInspector = hideInInspector;
            Inverse = inverse;
        }


        /// <summary>
        /// Stores the given object with the source field name and forces HideInInspector to true.
        /// </summary>
        public ConditionalHideAttribute(string conditionalSourceField, object objectAttribute)
        {
            ConditionalSourceField = conditionalSourceField;
            HideInInspector = true;
            ObjectAttribute = objectAttribute;
            Inverse = false;
        }
    }
}
