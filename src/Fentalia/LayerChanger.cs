using UnityEngine;

namespace Fentalia {
	public class LayerChanger : MonoBehaviour {
		// the best solution about overriding layer in editor 
		public void ChangeLayer (int layer) {
			// Passing true includes inactive children; the object's own Transform is also in the
			// list.
			Transform[] trans = gameObject.GetComponentsInChildren<Transform> (true);
			foreach(Transform tran in trans) {
				tran.gameObject.layer = layer;
			}
		}
	}
}
