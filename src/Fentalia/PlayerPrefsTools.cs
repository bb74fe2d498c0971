/*
 * Each call builds a new PersistentProperties over a new PlayerPrefsProvider, so the keys carry
 * the owner type's prefix. Only bool properties are handled.
 */
using System;
using System.Linq.Expressions;

namespace Fentalia
{
	/// <summary>
	/// PersistentProperties over PlayerPrefs for owners that are not InspectorProperties objects.
	/// </summary>
	public static class PlayerPrefsTools
	{
		/// <summary>
		/// A missing key loads as false unless another default is given.
		/// </summary>
		public static bool LoadProperty(Type ownerType, Expression<Func<bool>> propertySelector, bool defaultValue = false)
		{
			return new PersistentProperties(new PlayerPrefsProvider(), ownerType).Load(propertySelector, defaultValue);
		}

		public static void SaveProperty(Type ownerType, Expression<Func<bool>> propertySelector, bool value)
		{
			new PersistentProperties(new PlayerPrefsProvider(), ownerType).Save(propertySelector, value);
		}
	}
}
