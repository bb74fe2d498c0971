/*
 * Declares an inspector-properties scriptable type with no members of its own.
 */
using UnityEngine;

namespace Fentalia
{
  public class DebugSettings : InspectorPropertiesScriptable
  {
  }
}
