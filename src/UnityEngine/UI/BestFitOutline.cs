/*
 * Outlines UI text with four tinted copies of the mesh, offset toward each diagonal and drawn
 * under the original, and scales the offset for best-fit text.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	[AddComponentMenu("UI/Effects/BestFit Outline", 15)]
    public class BestFitOutline : Shadow
    {
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
                return;

            var verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);

			Text text = GetComponent<Text>();
			float scale = 1.0f;

			if (text && text.resizeTextForBestFit)
			{
				// With best fit choosing size 20 and a max size of 41, scale is 20 / 40 = 0.5,
				// halving the offset.
				scale = (float)text.cachedTextGenerator.fontSizeUsedForBestFit / (text.resizeTextMaxSize - 1);
			}

			int start = 0;
			int end = verts.Count;
            // Each ApplyShadow call offsets and tints the range from start to end and appends an
            // unchanged copy of it, so the next call, starting at the old end, works on those
            // copies.
            ApplyShadow(verts, effectColor, start, verts.Count, effectDistance.x * scale, effectDistance.y * scale);

			start = end;
			end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, effectDistance.x * scale, -effectDistance.y * scale);

			start = end;
			end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, -effectDistance.x * scale, effectDistance.y * scale);
			
			start = end;
			end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, -effectDistance.x * scale, -effectDistance.y * scale);

			vh.Clear();
			vh.AddUIVertexTriangleStream(verts);
        }
    }
}
