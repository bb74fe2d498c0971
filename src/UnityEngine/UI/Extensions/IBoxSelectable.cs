/*
 * Box-selectable items expose selected and preSelected flags and their Transform.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	public interface IBoxSelectable
	{
		bool selected { get; set; }

		bool preSelected { get; set; }

		Transform transform { get; }
	}
}
