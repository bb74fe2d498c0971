/*
 * Holds a serialized WindZone reference; its Awake and OnDestroy are empty.
 */
using UnityEngine;

namespace Fentalia {
public class ElasticBeam : MonoBehaviour
{


	#region Fields
	[SerializeField]
	private WindZone						_windZone ;
	#endregion

	#region MonoBehaviour
	void Awake() {
	}

	void OnDestroy() {
	}
	#endregion
}
}
