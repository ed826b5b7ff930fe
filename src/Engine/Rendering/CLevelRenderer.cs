/*
 * Builds two static vertex buffers once for a level's outlines and draws them each frame. The top
 * buffer holds every outline's convex triangles in world coordinates, textured by world position
 * so the pattern lines up across outlines. The side buffer holds one quad per edge, from the
 * outline's points to its inset points, with the texture running along the edge by length. Render
 * draws the tops through the level shader with two textures, then each outline's side band as its
 * own draw call.
 */
using ZENVOBEX.Engine.Resource;
using ZENVOBEX.Engine.Math;
using ZENVOBEX.Engine.DirectX;
using ZENVOBEX.Engine.JVertexFormats;
using ZENVOBEX.Engine.PlayLevel;

namespace ZENVOBEX.Engine.Rendering
{
	class CLevelRenderer : CResource
	{
		private   CMesh 		c_pLevelMesh;
		private   CMesh 		c_pSideMesh;
		private   CPixelShader 	c_pShader;

		private   CTexture 	c_pFrontTexture;
		private   CTexture		c_pSideTexture;
		private   CTexture		c_pDirtTexture;

		/// <summary>
		/// Point count per outline, used to step through each outline's block of side vertices.
		/// </summary>
		private   int[]		c_iOutlineSizes;
        private   int        c_iTopTriCount;

		/// <summary>
		/// The top of each outline from its convex triangles, and its side as a band along its
		/// points, from each point to its inset point; deadly outlines are tinted red.
		/// </summary>
		public unsafe CLevelRenderer(CResourceGroup pParent, CWorldOutline[] pOutlines) : base(pParent)
		{
			int o, i, iSides = 0;
			c_iTopTriCount = 0;
			c_iOutlineSizes = new int[pOutlines.Length];
			for (o = 0; o < pOutlines.Length; o++)
			{
				// ConvexCount counts corners, three per triangle.
				c_iTopTriCount += pOutlines[o].ConvexCount / 3;
				c_iOutlineSizes[o] = pOutlines[o].PointCount;
				iSides += c_iOutlineSizes[o];
			}

			c_pFrontTexture = CTexture.getTexture("textures/front.png", pParent);
			c_pSideTexture = CTexture.getTexture("textures/side.png", pParent);
			c_pDirtTexture = CTexture.getTexture("textures/dirt.png", pParent);
			c_pShader = new CPixelShader(pParent, "shaders/level.psh");

			if (c_iTopTriCount > 0)
			{
				// A buffer is only made when it has something in it; Render skips a null one.
				c_pLevelMesh = new CMesh(pParent, (uint)c_iTopTriCount * 3 * PositionColorTexture.Size, D3D9.D3DUSAGE_WRITEONLY, PositionColorTexture.Format, D3D9.D3DPOOL_MANAGED);
				PositionColorTexture* pVertex = (PositionColorTexture*)c_pLevelMesh.Lock();
				for (o = 0; o < pOutlines.Length; o++)
				{
					Vector3 vPosition = pOutlines[o].Position;
					RGBA vColour = Colour(pOutlines[o]);
					for (i = 0; i < pOutlines[o].ConvexCount; i++)
					{
						// Texture coordinates are world position times 0.25, so the top texture
						// repeats every 4 units, with v running against y.
						Vector3 vCorner = pOutlines[o].Convexes[i];
						*pVertex++ = new PositionColorTexture(vPosition.x + vCorner.x, vPosition.y + vCorner.y, 0.0f, vColour, (vPosition.x + vCorner.x) * 0.25f, -(vPosition.y + vCorner.y) * 0.25f);
					}
				}
				c_pLevelMesh.Unlock();
			}

			if (iSides > 0)
			{
				c_pSideMesh = new CMesh(pParent, (uint)iSides * 6 * PositionColorTexture.Size, D3D9.D3DUSAGE_WRITEONLY, PositionColorTexture.Format, D3D9.D3DPOOL_MANAGED);
				PositionColorTexture* pVertex = (PositionColorTexture*)c_pSideMesh.Lock();
				for (o = 0; o < pOutlines.Length; o++)
				{
					Vector3 vPosition = pOutlines[o].Position;
					RGBA vColour = Colour(pOutlines[o]);
					float fU = 0.0f;
					for (i = 0; i < c_iOutlineSizes[o]; i++)
					{
						// j wraps to 0, so the last edge joins the last point to the first.
						int j = (i + 1) % c_iOutlineSizes[o];
						Vector3 vA = pOutlines[o].GetPoint(i), vB = pOutlines[o].GetPoint(j);
						Vector3 vInA = pOutlines[o].GetInsetPoint(i), vInB = pOutlines[o].GetInsetPoint(j);
						// The point's z holds the length of its edge, which runs the texture along it.
						float fNext = fU + vA.z;
						// Outer edge at v 0, inset edge at v 1; u carries on from edge to edge, so
						// edges of length 2 and 3 span u 0 to 2 and 2 to 5.
						pVertex[0] = new PositionColorTexture(vPosition.x + vA.x, vPosition.y + vA.y, 0.0f, vColour, fU, 0.0f);
						pVertex[1] = new PositionColorTexture(vPosition.x + vB.x, vPosition.y + vB.y, 0.0f, vColour, fNext, 0.0f);
						pVertex[2] = new PositionColorTexture(vPosition.x + vInB.x, vPosition.y + vInB.y, 0.0f, vColour, fNext, 1.0f);
						pVertex[3] = pVertex[0];
						pVertex[4] = pVertex[2];
						pVertex[5] = new PositionColorTexture(vPosition.x + vInA.x, vPosition.y + vInA.y, 0.0f, vColour, fU, 1.0f);
						pVertex += 6;
						fU = fNext;
					}
				}
				c_pSideMesh.Unlock();
			}
		}

		/// <summary>
		/// Flag 2 tints an outline red; all others are white.
		/// </summary>
		private static RGBA Colour(CWorldOutline pOutline)
		{
			return pOutline.Flag == 2 ? PositionColorTexture.Colour(255, 90, 90, 255) : PositionColorTexture.Colour(255, 255, 255, 255);
		}

		/// <summary>
		/// Draws the tops, front texture over dirt through the shader, then the sides.
		/// </summary>
		public unsafe void Render()
		{
			CDirect3d.Instance.SetWorld(0.0f, 0.0f, 0.0f, 1.0f, 1.0f, 0.0f);
			if (c_pLevelMesh != null)
			{
				c_pFrontTexture.Set(0);
				c_pDirtTexture.Set(1);
				CPixelShader.Set(c_pShader);
				c_pLevelMesh.SetBuffer(PositionColorTexture.Size);
				c_pLevelMesh.Draw(D3D9.D3DPT_TRIANGLELIST, 0, (uint)c_iTopTriCount);
				CPixelShader.Set(null);
				// Stage 1 is cleared so the dirt texture does not carry into later draws.
				CDirect3d.Check(CDirect3d.Instance.Device->SetTexture(1, null), "SetTexture");
			}
			if (c_pSideMesh != null)
			{
				c_pSideTexture.Set(0);
				c_pSideMesh.SetBuffer(PositionColorTexture.Size);
				int iStart = 0;
				for (int o = 0; o < c_iOutlineSizes.Length; o++)
				{
					// An outline with no points has nothing to draw.
					if (c_iOutlineSizes[o] > 0)
						c_pSideMesh.Draw(D3D9.D3DPT_TRIANGLELIST, (uint)iStart, (uint)c_iOutlineSizes[o] * 2);
					// Each outline's block holds six vertices per point, and the offset moves by
					// that even when a block is skipped.
					iStart += c_iOutlineSizes[o] * 6;
				}
			}
		}
	}
}
