/*
 * Every Load and Save has a lambda form, such as () => Progress, whose member name becomes the
 * key, and a string-name form that the lambda form calls.
 */
using System;
using System.Linq.Expressions;

namespace Fentalia
{
	/// <summary>
	/// Loads and saves an owner type's properties under "&lt;owner full type name&gt;.&lt;property&gt;",
	/// e.g. "GameProgress.Progress". Bools are stored as ints 0 and 1; every save is written out at
	/// once.
	/// </summary>
	public class PersistentProperties
	{
		private readonly IPrefsProvider _prefs;
		private readonly string _keyPrefix;

		public PersistentProperties(IPrefsProvider prefs, Type ownerType)
		{
			_prefs = prefs;
			// FullName includes the namespace, so a namespaced owner's keys begin with that
			// namespace.
			_keyPrefix = ownerType.FullName + ".";
		}

		private static string PropertyName<T>(Expression<Func<T>> propertySelector)
		{
			// The lambda is never run. Its body must be a plain member access, because anything
			// else, such as () => !Flag, fails this cast.
			return ((MemberExpression)propertySelector.Body).Member.Name;
		}

		public bool Load(Expression<Func<bool>> propertySelector, bool defaultValue)
		{
			return Load(PropertyName(propertySelector), defaultValue);
		}

		public bool Load(string propertyName, bool defaultValue)
		{
			// Any nonzero stored int loads as true.
			return _prefs.GetInt(_keyPrefix + propertyName, defaultValue ? 1 : 0) != 0;
		}

		public void Save(Expression<Func<bool>> propertySelector, bool value)
		{
			Save(PropertyName(propertySelector), value);
		}

		public void Save(string propertyName, bool value)
		{
			// Bools go through the int Save, so they are written out at once too.
			Save(propertyName, value ? 1 : 0);
		}

		public int Load(Expression<Func<int>> propertySelector, int defaultValue)
		{
			return Load(PropertyName(propertySelector), defaultValue);
		}

		public int Load(string propertyName, int defaultValue)
		{
			return _prefs.GetInt(_keyPrefix + propertyName, defaultValue);
		}

		public void Save(Expression<Func<int>> propertySelector, int value)
		{
			Save(PropertyName(propertySelector), value);
		}

		public void Save(string propertyName, int value)
		{
			_prefs.SetInt(_keyPrefix + propertyName, value);
			_prefs.Save();
		}

		public float Load(Expression<Func<float>> propertySelector, float defaultValue)
		{
			return Load(PropertyName(propertySelector), defaultValue);
		}

		public float Load(string propertyName, float defaultValue)
		{
			return _prefs.GetFloat(_keyPrefix + propertyName, defaultValue);
		}

		public void Save(Expression<Func<float>> propertySelector, float value)
		{
			Save(PropertyName(propertySelector), value);
		}

		public void Save(string propertyName, float value)
		{
			_prefs.SetFloat(_keyPrefix + propertyName, value);
			_prefs.Save();
		}

		public string Load(Expression<Func<string>> propertySelector, string defaultValue)
		{
			return Load(PropertyName(propertySelector), defaultValue);
		}

		public string Load(string propertyName, string defaultValue)
		{
			return _prefs.GetString(_keyPrefix + propertyName, defaultValue);
		}

		public void Save(Expression<Func<string>> propertySelector, string value)
		{
			Save(PropertyName(propertySelector), value);
		}

		public void Save(string propertyName, string value)
		{
			_prefs.SetString(_keyPrefix + propertyName, value);
			_prefs.Save();
		}
	}
}
