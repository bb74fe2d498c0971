/*
 * Contracts for generator modules. IOnRequestProcessing answers slot data requests with CGData
 * arrays, and IOnRequestPath adds path length and closed state. Separate interfaces cover resource
 * collections, resource loading and destroying, and external input capability.
 */
using FluffyUnderware.DevTools.Extensions;

namespace FluffyUnderware.Curvy.Generator
{
	public interface IOnRequestPath : IOnRequestProcessing
	{
		float PathLength { get; }

		bool PathIsClosed { get; }
	}

	public interface IOnRequestProcessing
	{
		CGData[] OnSlotDataRequest(CGModuleInputSlot requestedBy, CGModuleOutputSlot requestedSlot, params CGDataRequestParameter[] requests);
	}

	public interface ICGResourceCollection
	{
		int Count { get; }

		UnityEngine.Component[] ItemsArray { get; }
	}

	public interface ICGResourceLoader
	{
		UnityEngine.Component Create(CGModule module, string context);

		void Destroy(CGModule module, UnityEngine.Component obj, string context, bool kill);
	}

	public interface IExternalInput
	{
		bool SupportsIPE { get; }
	}
}
