/*
 * A vertical gradient mesh effect for UI elements. It finds the lowest and highest vertex y, then
 * colors each vertex by interpolating from downColor at the bottom to upColor at the top, and
 * writes the vertices back to the VertexHelper.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	[AddComponentMenu("UI/Effects/Vertical Gradient")]
	public class Gradient : BaseMeshEffect
	{
		[SerializeField] Color32 upColor = Color.white;
		[SerializeField] Color32 downColor = Color.black;

		public override void ModifyMesh(VertexHelper vh)
		{
			var stream = new List<UIVertex>();
			vh.GetUIVertexStream(stream);

			// Nothing changes when the effect is inactive or the mesh is empty.
			if (!IsActive() || stream.Count == 0)
				return;

			int count = stream.Count;
			float bottomY, topY, y, uiElementHeight;

			UIVertex vertex = stream[0];
			bottomY = vertex.position.y;

			vertex = stream[0];
			topY = vertex.position.y;

			// Both bounds start at the first vertex and are widened by the rest.
			for (int i = 1; i < count; i++)
			{
				y = stream[i].position.y;
				if (y > topY)
				{
					topY = y;
				}
				else if (y < bottomY)
				{
					bottomY = y;
				}
			}

			uiElementHeight = topY - bottomY;

			for (int i = 0; i < count; i++)
			{
				var v = stream[i];
				// Example: with bottom -50 and top 50, a vertex at y = 0 gets t = 0.5, halfway
				// between the two colors.
				v.color = Color32.Lerp(downColor, upColor, (v.position.y - bottomY) / uiElementHeight);
				stream[i] = v;
			}
			vh.AddUIVertexTriangleStream(stream);
		}
	}
}
