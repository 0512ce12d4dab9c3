using UnityEngine;

namespace gs {
	// A cell of the island's hex map
	public class HexInfo {
		public int X;
		public int Y;
		public int HexType;
	}

	// Zoom of the map by two fingers; the map starts at its default scale
	public class PinchZoom : MonoBehaviour {
		public Vector3 DefaultScale = Vector3.one;

		public void SetDefautScale() {
			// Restores the scale given in DefaultScale when MapController's island changes.
			transform.localScale = DefaultScale;
		}
	}
}
