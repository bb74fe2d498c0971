/*
 * ScriptableObject base that loads and saves bool, int, float and string values through a
 * PersistentProperties helper, addressed either by a property-selector expression or by a plain
 * name. The helper is built in OnEnable from PrefsProvider and the runtime type, so every Load or
 * Save call depends on OnEnable having run first; before that the field is null. Subclasses change
 * the storage backend by overriding PrefsProvider.
 */
using System;
using System.Diagnostics;
using UnityEngine;

using System.Linq.Expressions;

namespace Fentalia {
	public class InspectorPropertiesScriptable : ScriptableObject, IInspectorProperties {

		PersistentProperties _persistentProperties;

		/// <summary>
		/// Returns a fresh PlayerPrefsProvider on each read; it is read once per OnEnable.
		/// </summary>
		protected virtual IPrefsProvider PrefsProvider {
			get {
				return new PlayerPrefsProvider();
			}
		}

		/// <summary>
		/// Each type has a selector overload and a name overload that forward straight to the
		/// helper with the same arguments.
		/// </summary>
		public bool LoadProperty(Expression<Func<bool>> propertySelector, bool defaultValue = false) {
			return _persistentProperties.Load(propertySelector, defaultValue);
		}

		public bool LoadProperty(string propertyName, bool defaultValue = false) {
			return _persistentProperties.Load(propertyName, defaultValue);
		}

		public void SaveProperty(Expression<Func<bool>> propertySelector, bool value) {
			_persistentProperties.Save(propertySelector, value);
		}

		public void SaveProperty(string propertyName, bool value) {
			_persistentProperties.Save(propertyName, value);
		}

		public int LoadProperty(Expression<Func<int>> propertySelector, int defaultValue = 0) {
			return _persistentProperties.Load(propertySelector, defaultValue);
		}

		public int LoadProperty(string propertyName, int defaultValue = 0) {
			return _persistentProperties.Load(propertyName, defaultValue);
		}

		public void SaveProperty(Expression<Func<int>> propertySelector, int value) {
			_persistentProperties.Save(propertySelector, value);
		}

		public void SaveProperty(string propertyName, int value) {
			_persistentProperties.Save(propertyName, value);
		}

		public float LoadProperty(Expression<Func<float>> propertySelector, float defaultValue = 0f) {
			return _persistentProperties.Load(propertySelector, defaultValue);
		}

		public float LoadProperty(string propertyName, float defaultValue = 0f) {
			return _persistentProperties.Load(propertyName, defaultValue);
		}

		public void SaveProperty(Expression<Func<float>> propertySelector, float value) {
			_persistentProperties.Save(propertySelector, value);
		}

		public void SaveProperty(string propertyName, float value) {
			_persistentProperties.Save(propertyName, value);
		}

		public string LoadProperty(Expression<Func<string>> propertySelector, string defaultValue = null) {
			return _persistentProperties.Load(propertySelector, defaultValue);
		}

		public string LoadProperty(string propertyName, string defaultValue = null) {
			return _persistentProperties.Load(propertyName, defaultValue);
		}

		public void SaveProperty(Expression<Func<string>> propertySelector, string value) {
			_persistentProperties.Save(propertySelector, value);
		}

		public void SaveProperty(string propertyName, string value) {
			_persistentProperties.Save(propertyName, value);
		}


		protected virtual void OnEnable() {
			// Re-enabling replaces the helper, so each enable gets a new instance tied to the
			// concrete subclass type.
			_persistentProperties = new PersistentProperties(PrefsProvider, this.GetType());
		}
		
		protected virtual void OnDisable() {
		}
	

		/// <summary>
		/// Calls to this method are removed at compile time unless UNITY_EDITOR is defined.
		/// </summary>
		[Conditional("UNITY_EDITOR")]
		protected void NotifyRepaintEditor() {
		}
	}
}
