/*
 * Mesh effect for a UI Text that spreads characters apart horizontally, using a spacing measured
 * in hundredths of the font size. ModifyMesh walks the text line by line and shifts each
 * character's six vertices right by its index times the padding. It then moves the whole line back
 * so that left, centred or right alignment is kept, and writes the adjusted triangle stream back.
 */
using System.Collections.Generic;
namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI/Effects/Extensions/Letter Spacing")]
    public class LetterSpacing : BaseMeshEffect
    {

        [SerializeField] private float m_spacing = 0f;

        protected LetterSpacing()
        { }

        #region Properties

        public float spacing {
            get { return m_spacing; }
            // Setting the same value is skipped; a change marks the graphic's vertices dirty so
            // ModifyMesh runs again on the next rebuild.
            set {
                if (m_spacing == value)
                    return;
                m_spacing = value;

                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        #endregion

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
                return;

            List<UIVertex> verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);

            Text text = GetComponent<Text>();

            if (text == null)
            {
                Debug.LogWarning("LetterSpacing: Missing Text component");
                return;
            }


            string[] lines = text.text.Split('\n');

            Vector3 letterOffset;
            UIVertex lineChar;
            // For example, spacing 10 with font size 20 gives 2 pixels per character.
            float letterPaddingPx = (spacing * text.fontSize / 100f);
            float alignmentFactor = 0;
            int characterCount = 0;


            //Find the horizontal center of the line
            switch (text.alignment)
            {
                case (TextAnchor.LowerLeft):
                case (TextAnchor.MiddleLeft):
                case (TextAnchor.UpperLeft):
                    alignmentFactor = 0f;
                    break;
                case (TextAnchor.LowerCenter):
                case (TextAnchor.MiddleCenter):
                case (TextAnchor.UpperCenter):
                    alignmentFactor = 0.5f;
                    break;
                case (TextAnchor.LowerRight):
                case (TextAnchor.MiddleRight):
                case (TextAnchor.UpperRight):
                    alignmentFactor = 1f;
                    break;
            }
            
            for (int i = 0; i < lines.Length; i++)
            {
                string lineText = lines[i];
                // Moves the line back by the alignment share of its added width. For example,
                // right alignment, padding 2 and "abc" give 4, so the offsets are -4, -2 and 0 and
                // the last character stays in place; centring gives -2, 0 and 2.
                var lineCharacterIdxOffset = (lineText.Length - 1) * letterPaddingPx * alignmentFactor;  

                for (int c = 0; c < lineText.Length; c++)
                {
                    //We are returning a list of 6 UIVertex for each character, one for each corner of the quad that we're going to draw for that character
                    int idx0 = (characterCount * 6) + 0;
                    int idx1 = (characterCount * 6) + 1;
                    int idx2 = (characterCount * 6) + 2;
                    int idx3 = (characterCount * 6) + 3;
                    int idx4 = (characterCount * 6) + 4;
                    int idx5 = (characterCount * 6) + 5;

                    // If the vertex stream is shorter than the text implies, the method returns
                    // before the helper is rewritten, leaving the mesh unmodified.
                    if (idx5 > verts.Count - 1)
                    {
                        Debug.Log("idx6: " + idx5);
                        return;
                    }

                    UIVertex v0 = verts[idx0];
                    UIVertex v1 = verts[idx1];
                    UIVertex v2 = verts[idx2];
                    UIVertex v3 = verts[idx3];
                    UIVertex v4 = verts[idx4];
                    UIVertex v5 = verts[idx5];

                    //Calculate the offset that we need to move this character to the right in order to create our desired letter spacing
                    letterOffset = Vector3.right * ((letterPaddingPx * c) - lineCharacterIdxOffset);

                    v0.position += letterOffset;
                    v1.position += letterOffset;
                    v2.position += letterOffset;
                    v3.position += letterOffset;
                    v4.position += letterOffset;
                    v5.position += letterOffset;

                    // UIVertex is a struct, so the changed copies must be written back into the
                    // list.
                    verts[idx0] = v0;
                    verts[idx1] = v1;
                    verts[idx2] = v2;
                    verts[idx3] = v3;
                    verts[idx4] = v4;
                    verts[idx5] = v5;
                    characterCount++;  
                }
                // Skips one character slot per line break, on the premise that the stream holds a
                // quad for each newline character.
                characterCount++;
            }
            // Replaces the original mesh with the shifted vertices as a triangle stream.
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);

        }


    }
}
