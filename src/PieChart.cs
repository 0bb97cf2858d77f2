/*
 * Draws a filled pie chart as a UI graphic. Whenever Unity rebuilds the mesh, OnPopulateMesh walks
 * the data and adds a fan of quads for each slice around the rect's pivot. Slices start at the
 * bottom (3π/2) and run clockwise, each taking its percent of a full turn. Setting data marks the
 * vertices dirty to request that rebuild, and resolution sets how many steps a full circle is
 * split into.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class PieChart : MaskableGraphic {

	[SerializeField] protected ChartDatum[] m_data;
    public virtual ChartDatum[] data {
		 get { return m_data; }
		 set { m_data = value; SetVerticesDirty(); }
	}

	[Range(2, 100)]
	public int resolution = 20;

	protected override void OnPopulateMesh(VertexHelper vh) {
		DrawChart(vh);
	}

	bool IsValidData() {
		if (data == null || data.Length == 0) {
			return false;
		}

		return true;
	}

	void DrawChart(VertexHelper vh) {
		// With null or empty data it returns before vh.Clear, so nothing is cleared or drawn here.
		if (!IsValidData()) return;

		vh.Clear();

		Vector3 pos = Vector3.zero;
		// The radii are half the rect's width and height, so a non-square rect gives an oval.
		Vector2 size = new Vector2(rectTransform.rect.width / 2, rectTransform.rect.height / 2);

		float startAngle = 3 * Mathf.PI / 2;

		for (int i = 0; i < data.Length; i++) {
			var datum = data[i];

			if (datum.percent <= 0) continue;

			float portion = datum.percent / 100f;

			float thisStart = startAngle;
			float thisEndAngle = thisStart - 2*Mathf.PI*portion;

			DrawArc(vh, pos, size, thisStart, thisEndAngle, datum.color);

			startAngle = thisEndAngle;
		}
	}

	void DrawArc(VertexHelper vh, Vector3 center, Vector2 size, float startAngle, float endAngle, Color color) {
		var resolution = this.resolution;
		float increment = 2 * Mathf.PI / resolution;
		// steps is truncated. With resolution 20 the increment is π/10, so a 25% slice (π/2) gets
		// 5 steps, while a slice under one increment, such as 4% (0.08π), gets 0 steps and draws
		// nothing.
		int steps = (int)((startAngle - endAngle) / increment);

		float angle = startAngle;
		// Each step advances the angle twice, so the span is split into 2·steps parts and the
		// quads' rim points cover the whole slice. For example, 5 steps over π/2 advance by -π/20
		// each.
		float angleIncrement = -(startAngle - endAngle) / (2 * steps);

		var verts = new UIVertex[] { UIVertex.simpleVert, UIVertex.simpleVert, UIVertex.simpleVert, UIVertex.simpleVert };

		for (var i = 0; i < steps; ++i) {
			verts[0].position = new Vector2(center.x, center.y);
			verts[0].color = color;

			verts[1].position = new Vector2(size.x * Mathf.Cos(angle), size.y * Mathf.Sin(angle));
			verts[1].color = color;
			angle += angleIncrement;

			verts[2].position = new Vector2(size.x * Mathf.Cos(angle), size.y * Mathf.Sin(angle));
			verts[2].color = color;
			angle += angleIncrement;

			verts[3].position = new Vector2(size.x * Mathf.Cos(angle), size.y * Mathf.Sin(angle));
			verts[3].color = color;

			vh.AddUIVertexQuad(verts);
		}

	}

	Vector4 GetBounds() {
		Vector2 min;
		Vector2 max;

		min = Vector2.zero;
		max = Vector2.zero;

		min.x = (0);
		min.y = (0);
		
		max.x = (1);
		max.y = (1);

		min.x -= rectTransform.pivot.x;
		min.y -= rectTransform.pivot.y;
		
		max.x -= rectTransform.pivot.x;
		max.y -= rectTransform.pivot.y;
		
		min.x *= rectTransform.rect.width;
		min.y *= rectTransform.rect.height;
		
		max.x *= rectTransform.rect.width;
		max.y *= rectTransform.rect.height;

		return new Vector4(min.x, min.y, max.x, max.y);
	}

	private void DrawQuad(List<UIVertex> vbo) {

		Vector2 min = Vector2.zero;
		Vector2 max = Vector2.zero;
		
		min.x = (0);
		min.y = (0);
		
		max.x = (1);
		max.y = (1);
		
		min.x -= rectTransform.pivot.x;
		min.y -= rectTransform.pivot.y;
		
		max.x -= rectTransform.pivot.x;
		max.y -= rectTransform.pivot.y;
		
		min.x *= rectTransform.rect.width;
		min.y *= rectTransform.rect.height;
		
		max.x *= rectTransform.rect.width;
		max.y *= rectTransform.rect.height;


		vbo.Clear();
		var vert = UIVertex.simpleVert;
		vert.position = new Vector2(min.x, min.y);
		vert.color = this.color;
		vbo.Add(vert);
		
		vert.position = new Vector2(min.x, max.y);
		vert.color = this.color;
		vbo.Add(vert);
		
		vert.position = new Vector2(max.x, max.y);
		vert.color = this.color;
		vbo.Add(vert);

		vert.position = new Vector2(max.x, min.y);
		vert.color = this.color;
		vbo.Add(vert);
	}
}
