// Stand-in for Curvy Splines (FluffyUnderware): the generator types and namespaces that the Curvy files in src/ name.
namespace FluffyUnderware.Curvy
{
	public interface ICurvyMetadata
	{
	}
}

namespace FluffyUnderware.Curvy.Generator
{
	/// <summary>Data passed between generator modules.</summary>
	public class CGData
	{
	}

	/// <summary>A node of a generator graph.</summary>
	public class CGModule : UnityEngine.MonoBehaviour
	{
	}

	public class CGModuleInputSlot
	{
		public CGModule Module;
		public string Name;
	}

	public class CGModuleOutputSlot
	{
		public CGModule Module;
		public string Name;
	}

	/// <summary>A parameter a module adds to a data request.</summary>
	public class CGDataRequestParameter
	{
	}
}

namespace FluffyUnderware.Curvy.Generator.Modules
{
	/// <summary>Only the namespace is imported (by CurvySerializationSpace.cs); nothing in it is used.</summary>
	internal static class ModulesNamespace
	{
	}
}

namespace FluffyUnderware.DevTools.Extensions
{
	/// <summary>Only the namespace is imported (by CurvyGeneratorInterfaces.cs); nothing in it is used.</summary>
	internal static class ExtensionsNamespace
	{
	}
}
