using System.Runtime.InteropServices;

namespace ZENVOBEX.Engine.JVertexFormats
{
	/// <summary>
	/// A vertex with a position, a colour and one texture coordinate (D3DFVF_XYZ | D3DFVF_DIFFUSE |
	/// D3DFVF_TEX1).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct PositionColorTexture
	{
		public const uint Format = D3D9.D3DFVF_XYZ | D3D9.D3DFVF_DIFFUSE | D3D9.D3DFVF_TEX1;
		public const uint Size = 24;

		public float x, y, z;
		public RGBA colour;
		public float u, v;

		public PositionColorTexture(float fX, float fY, float fZ, RGBA vColour, float fU, float fV)
		{
			x = fX; y = fY; z = fZ;
			colour = vColour;
			u = fU; v = fV;
		}

		public static RGBA Colour(byte r, byte g, byte b, byte a)
		{
			RGBA vColour;
			vColour.r = r; vColour.g = g; vColour.b = b; vColour.a = a;
			return vColour;
		}

		/// <summary>
		/// Writes a rectangle as two triangles (six vertices) from its left-bottom corner and
		/// returns the vertex after it.
		/// </summary>
		public static unsafe PositionColorTexture* Quad(PositionColorTexture* pVertex, float fX, float fY, float fWidth, float fHeight, float fZ, RGBA vColour, float fU0, float fV0, float fU1, float fV1)
		{
			pVertex[0] = new PositionColorTexture(fX, fY, fZ, vColour, fU0, fV1);
			pVertex[1] = new PositionColorTexture(fX, fY + fHeight, fZ, vColour, fU0, fV0);
			pVertex[2] = new PositionColorTexture(fX + fWidth, fY + fHeight, fZ, vColour, fU1, fV0);
			pVertex[3] = pVertex[0];
			pVertex[4] = pVertex[2];
			pVertex[5] = new PositionColorTexture(fX + fWidth, fY, fZ, vColour, fU1, fV1);
			return pVertex + 6;
		}
	}
}
