// Stand-in for the Unity engine API: UnityEngine.Bounds.
namespace UnityEngine
{
	// Axis-aligned box given by its center and full size.
	public struct Bounds
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; }
		public Vector3 extents { get { return size * 0.5f; } }

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.size = size;
		}
	}
}
