// Stand-in for the engine's UI graphics (UnityEngine.UI): Graphic, MaskableGraphic, Image and Text
// keep their data; a graphic marked dirty rebuilds its vertex list at the end of the frame
// (OnPopulateMesh, then each mesh effect's ModifyMesh), as the canvas does before drawing.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	public sealed class TextGenerator
	{
		public int fontSizeUsedForBestFit { get; internal set; }
	}
}

namespace UnityEngine.UI
{
	public enum CanvasUpdate
	{
		Prelayout = 0,
		Layout = 1,
		PostLayout = 2,
		PreRender = 3,
		LatePreRender = 4,
		MaxUpdateValue = 5
	}

	public interface ICanvasElement
	{
		void Rebuild(CanvasUpdate executing);
		Transform transform { get; }
		void LayoutComplete();
		void GraphicUpdateComplete();
		bool IsDestroyed();
	}

	public interface IMeshModifier
	{
		void ModifyMesh(VertexHelper verts);
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		static readonly List<Graphic> s_Dirty = new List<Graphic>();

		[SerializeField] Color m_Color = Color.white;
		[SerializeField] Material m_Material;
		internal List<UIVertex> m_Vertices = new List<UIVertex>();

		public virtual Color color
		{
			get { return m_Color; }
			set
			{
				if (m_Color == value)
					return;
				m_Color = value;
				SetVerticesDirty();
			}
		}

		public virtual Material material
		{
			// Gives null when unset in this stub; Unity's Graphic falls back to its default
			// material.
			get { return m_Material; }
			set { m_Material = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public Canvas canvas
		{
			get { return GetComponentInParent<Canvas>(); }
		}

		public virtual void SetVerticesDirty()
		{
			if (!s_Dirty.Contains(this))
				s_Dirty.Add(this);
		}

		/// <summary>
		/// Only the vertices are marked dirty here; Unity's SetAllDirty also marks layout and
		/// material dirty.
		/// </summary>
		public virtual void SetAllDirty()
		{
			SetVerticesDirty();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetAllDirty();
		}

		// The default mesh is one quad over the rect in the graphic's colour.
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			Rect r = rectTransform.rect;
			vh.Clear();
			UIVertex v = UIVertex.simpleVert;
			v.color = color;
			UIVertex[] quad = new UIVertex[4];
			v.position = new Vector3(r.xMin, r.yMin);
			quad[0] = v;
			v.position = new Vector3(r.xMin, r.yMax);
			quad[1] = v;
			v.position = new Vector3(r.xMax, r.yMax);
			quad[2] = v;
			v.position = new Vector3(r.xMax, r.yMin);
			quad[3] = v;
			vh.AddUIVertexQuad(quad);
		}

		internal override void OnCloned()
		{
			m_Vertices = new List<UIVertex>();
		}

		internal void RebuildMesh()
		{
			VertexHelper vh = new VertexHelper();
			OnPopulateMesh(vh);
			foreach (IMeshModifier modifier in GetComponents<IMeshModifier>())
			{
				Behaviour b = modifier as Behaviour;
				if (ReferenceEquals(b, null) || b.enabled)
					modifier.ModifyMesh(vh);
			}
			vh.GetUIVertexStream(m_Vertices);
		}

		internal static void RebuildDirty()
		{
			Graphic[] dirty = s_Dirty.ToArray();
			s_Dirty.Clear();
			foreach (Graphic g in dirty)
			{
				if (!g.IsActive())
					continue;
				try
				{
					g.RebuildMesh();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		internal static void ClearDirty()
		{
			s_Dirty.Clear();
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				m_Sprite = value;
				SetAllDirty();
			}
		}

		public void SetNativeSize()
		{
			if (m_Sprite != null)
				rectTransform.sizeDelta = m_Sprite.rect.size;
		}
	}

	// Lays characters out as fixed-size quads (half the font size wide, one font size high), one quad
	// per character including line breaks, aligned in the rect; there are no fonts here.
	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		[SerializeField] int m_FontSize = 14;
		[SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
		[SerializeField] bool m_BestFit;
		[SerializeField] int m_MinSize = 10;
		[SerializeField] int m_MaxSize = 40;
		TextGenerator m_Generator;

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				if (m_Text == value)
					return;
				m_Text = value ?? "";
				SetVerticesDirty();
			}
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; SetVerticesDirty(); }
		}

		public TextAnchor alignment
		{
			get { return m_Alignment; }
			set { m_Alignment = value; SetVerticesDirty(); }
		}

		public bool resizeTextForBestFit
		{
			get { return m_BestFit; }
			set { m_BestFit = value; SetVerticesDirty(); }
		}

		public int resizeTextMaxSize
		{
			get { return m_MaxSize; }
			set { m_MaxSize = value; SetVerticesDirty(); }
		}

		internal override void OnCloned()
		{
			base.OnCloned();
			m_Generator = null;
		}

		public TextGenerator cachedTextGenerator
		{
			get { return m_Generator ?? (m_Generator = new TextGenerator()); }
		}

		int UsedFontSize(string[] lines, Rect r)
		{
			if (!m_BestFit)
				return m_FontSize;
			int longest = 0;
			foreach (string line in lines)
				longest = Math.Max(longest, line.Length);
			for (int size = m_MaxSize; size > m_MinSize; size--)
			{
				if (longest * size * 0.5f <= r.width && lines.Length * size <= r.height)
					return size;
			}
			return m_MinSize;
		}

		protected override void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
			Rect r = rectTransform.rect;
			string[] lines = (m_Text ?? "").Split('\n');
			int size = UsedFontSize(lines, r);
			cachedTextGenerator.fontSizeUsedForBestFit = size;
			if (string.IsNullOrEmpty(m_Text))
				return;
			float advance = size * 0.5f;
			int column = (int)m_Alignment % 3, row = (int)m_Alignment / 3;
			float height = lines.Length * size;
			float top = row == 0 ? r.yMax : (row == 1 ? r.center.y + height / 2f : r.yMin + height);
			UIVertex v = UIVertex.simpleVert;
			v.color = color;
			UIVertex[] quad = new UIVertex[4];
			for (int i = 0; i < lines.Length; i++)
			{
				float width = lines[i].Length * advance;
				float x = column == 0 ? r.xMin : (column == 1 ? r.center.x - width / 2f : r.xMax - width);
				float y = top - (i + 1) * size;
				int quads = lines[i].Length + (i < lines.Length - 1 ? 1 : 0);
				for (int c = 0; c < quads; c++)
				{
					float x0 = x + c * advance, x1 = c < lines[i].Length ? x0 + advance : x0;
					v.position = new Vector3(x0, y);
					quad[0] = v;
					v.position = new Vector3(x0, y + size);
					quad[1] = v;
					v.position = new Vector3(x1, y + size);
					quad[2] = v;
					v.position = new Vector3(x1, y);
					quad[3] = v;
					vh.AddUIVertexQuad(quad);
				}
			}
		}
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Color32 color;
		public Vector2 uv0;

		public static UIVertex simpleVert
		{
			get
			{
				return new UIVertex
				{
					position = Vector3.zero,
					normal = new Vector3(0f, 0f, -1f),
					color = new Color32(255, 255, 255, 255),
					uv0 = Vector2.zero
				};
			}
		}
	}

	public class VertexHelper : IDisposable
	{
		readonly List<UIVertex> m_Vertices = new List<UIVertex>();
		readonly List<int> m_Indices = new List<int>();

		public void Clear()
		{
			m_Vertices.Clear();
			m_Indices.Clear();
		}

		public void AddTriangle(int idx0, int idx1, int idx2)
		{
			m_Indices.Add(idx0);
			m_Indices.Add(idx1);
			m_Indices.Add(idx2);
		}

		public void AddUIVertexQuad(UIVertex[] verts)
		{
			int start = m_Vertices.Count;
			for (int i = 0; i < 4; i++)
				m_Vertices.Add(verts[i]);
			AddTriangle(start, start + 1, start + 2);
			AddTriangle(start + 2, start + 3, start);
		}

		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			foreach (UIVertex v in verts)
			{
				m_Indices.Add(m_Vertices.Count);
				m_Vertices.Add(v);
			}
		}

		// One vertex per triangle corner, three per triangle.
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			foreach (int i in m_Indices)
				stream.Add(m_Vertices[i]);
		}

		/// <summary>
		/// Returns nothing to a pool, unlike Unity's VertexHelper, which releases its pooled lists
		/// here.
		/// </summary>
		public void Dispose()
		{
		}
	}

	public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
	{
		protected Graphic graphic
		{
			get { return GetComponent<Graphic>(); }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (graphic != null)
				graphic.SetVerticesDirty();
		}

		protected override void OnDisable()
		{
			if (graphic != null)
				graphic.SetVerticesDirty();
			base.OnDisable();
		}

		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class Shadow : BaseMeshEffect
	{
		[SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
		[SerializeField] Vector2 m_EffectDistance = new Vector2(1f, -1f);
		[SerializeField] bool m_UseGraphicAlpha = true;

		protected Shadow()
		{
		}

		public Color effectColor
		{
			get { return m_EffectColor; }
			set { m_EffectColor = value; if (graphic != null) graphic.SetVerticesDirty(); }
		}

		public Vector2 effectDistance
		{
			get { return m_EffectDistance; }
			set { m_EffectDistance = value; if (graphic != null) graphic.SetVerticesDirty(); }
		}

		// Appends a copy of each vertex in [start, end) and turns the one in place into its shadow
		// (offset by x, y and in the shadow colour), so shadows come before the vertices they shade.
		protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
		{
			for (int i = start; i < end; i++)
			{
				UIVertex v = verts[i];
				verts.Add(v);
				v.position = new Vector3(v.position.x + x, v.position.y + y, v.position.z);
				Color32 c = color;
				if (m_UseGraphicAlpha)
					c.a = (byte)(c.a * verts[i].color.a / 255);
				v.color = c;
				verts[i] = v;
			}
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
				return;
			List<UIVertex> verts = new List<UIVertex>();
			vh.GetUIVertexStream(verts);
			ApplyShadow(verts, effectColor, 0, verts.Count, effectDistance.x, effectDistance.y);
			vh.Clear();
			vh.AddUIVertexTriangleStream(verts);
		}
	}
}
