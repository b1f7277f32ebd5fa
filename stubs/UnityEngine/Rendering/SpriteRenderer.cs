// Stand-in for the Unity engine's SpriteRenderer: keeps its sprite.
namespace UnityEngine
{
	public sealed class SpriteRenderer : Renderer
	{
		/// <summary>
		/// Fixed here; Unity uses each sprite's pixelsPerUnit.
		/// </summary>
		const float PixelsPerUnit = 100f;

		public Sprite sprite { get; set; }

		internal override Bounds LocalBounds()
		{
			if (IsNull(sprite)) return base.LocalBounds();
			Rect r = sprite.rect;
			Vector2 pivot = sprite.normalizedPivot;
			Vector3 size = new Vector3(r.width / PixelsPerUnit, r.height / PixelsPerUnit, 0f);
			return new Bounds(new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f), size);
		}
	}
}
