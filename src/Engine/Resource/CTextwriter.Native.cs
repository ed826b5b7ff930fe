using System;

using ZENVOBEX.Engine.DirectX;
using ZENVOBEX.Engine.JVertexFormats;

namespace ZENVOBEX.Engine.Resource
{
    /// <summary>
    /// Writes text as glyph quads from one font texture (16 by 16 glyphs, by character code) into a
    /// dynamic buffer, and draws them in screen space. Each call writes from c_iWritePosition on;
    /// text that does not fit in what is left of the buffer is written from its start again.
    /// </summary>
    partial class CTextwriter
    {
        private CTexture c_pFont;

        /// <param name="Characters">How many glyphs the buffer holds</param>
        public CTextwriter(CResourceGroup Parent, int Characters) : base(Parent)
        {
            c_iBufferLength = Characters * 6;
            c_iWritePosition = 0;
            c_pMesh = new CMesh(Parent, (uint)c_iBufferLength * PositionColorTexture.Size, D3D9.D3DUSAGE_DYNAMIC | D3D9.D3DUSAGE_WRITEONLY, PositionColorTexture.Format, D3D9.D3DPOOL_DEFAULT);
            c_pFont = CTexture.getTexture("textures/font.png", Parent);
        }

        /// <summary>
        /// The width of one glyph of a given height.
        /// </summary>
        public static float GlyphWidth(float Height)
        {
            return Height * 0.5f;
        }

        /// <summary>
        /// Renders text in a box.
        /// </summary>
        /// <param name="Text">String Of Text</param>
        /// <param name="X">Left of the box</param>
        /// <param name="Y">Top of the box</param>
        /// <param name="Width">Width of the box; glyphs outside it are not drawn</param>
        /// <param name="Offset">How far the text is moved left within the box, so that the end of a
        /// text longer than the box can be shown</param>
        /// <param name="Height">Height of the glyphs</param>
        /// <param name="Centre">Centre the text in the box instead of starting at its left</param>
        public unsafe void RenderText(String Text, float X, float Y, float Width, float Offset, float Height, bool Centre)
        {
            float fGlyph = GlyphWidth(Height);
            float fLeft = Centre ? X + (Width - Text.Length * fGlyph) * 0.5f : X - Offset;

            // The glyphs wholly inside the box
            int iFirst = 0;
            while (iFirst < Text.Length && fLeft + iFirst * fGlyph < X - 0.0001f)
                iFirst++;
            int iCount = 0;
            while (iFirst + iCount < Text.Length && fLeft + (iFirst + iCount + 1) * fGlyph <= X + Width + 0.0001f)
                iCount++;
            iCount = System.Math.Min(iCount, c_iBufferLength / 6);
            if (iCount == 0)
                return;

            if (c_iWritePosition + iCount * 6 > c_iBufferLength)
                c_iWritePosition = 0;

            PositionColorTexture* pVertex = (PositionColorTexture*)c_pMesh.Lock() + c_iWritePosition;
            RGBA vWhite = PositionColorTexture.Colour(255, 255, 255, 255);
            for (int n = iFirst; n < iFirst + iCount; n++)
            {
                int iCode = Text[n] & 0xFF;
                float fU = (iCode % 16) / 16.0f, fV = (iCode / 16) / 16.0f;
                pVertex = PositionColorTexture.Quad(pVertex, fLeft + n * fGlyph, Y - Height, fGlyph, Height, 0.0f, vWhite, fU, fV, fU + 1.0f / 16.0f, fV + 1.0f / 16.0f);
            }
            c_pMesh.Unlock();

            CDirect3d.Instance.SetWorld(0.0f, 0.0f, 0.0f, 1.0f, 1.0f, 0.0f);
            c_pFont.Set(0);
            c_pMesh.SetBuffer(PositionColorTexture.Size);
            c_pMesh.Draw(D3D9.D3DPT_TRIANGLELIST, (uint)c_iWritePosition, (uint)iCount * 2);
            c_iWritePosition += iCount * 6;
        }
    }
}
