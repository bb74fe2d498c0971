/*
 * Wraps application quitting; LogEditorState has an empty body, and its calls compile away unless
 * UNITY_EDITOR is defined.
 */
using UnityEngine;


namespace Fentalia
{
	public static class ApplicationTools
	{
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public static void LogEditorState(int id, string msg)
		{
		}


		public static void	Quit()
		{
			Application.Quit();
		}
	}
}
