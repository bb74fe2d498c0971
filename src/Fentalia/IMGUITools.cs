using UnityEngine;

namespace Fentalia {
	public class IMGUITools {
		// backup the old matrix and create a new matrix to automatically calculate the gui ratio
		public static Matrix4x4 SetScaleMatrix(float designSize) {
			Matrix4x4 old_matrix = GUI.matrix;
			int small_side = Mathf.Min(Screen.width, Screen.height);

			float xy_size = small_side / designSize;
			GUI.matrix = Matrix4x4.Scale (new Vector3(xy_size, xy_size, xy_size));
			return old_matrix;
		}

		public static Matrix4x4 SetScaleMatrix(float designWidth, float designHeight) {
			Matrix4x4 old_matrix = GUI.matrix;
			// Averages the two axis ratios: 1920/960 = 2 and 1080/720 = 1.5 give 1.75.
			float ratio = (Screen.width / designWidth + Screen.height / designHeight) * 0.5f;
			GUI.matrix = Matrix4x4.Scale (new Vector3(ratio, ratio, ratio));
			return old_matrix;
		}
	}
}
