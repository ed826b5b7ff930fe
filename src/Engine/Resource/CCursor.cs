/*
 * Draws a textured mouse cursor. The constructor fills a two-triangle mesh once and loads its
 * texture, Render places and draws it on each call, and Delete releases the mesh.
 */
using ZENVOBEX.Engine.Resource;
using ZENVOBEX.Engine.DirectX;
using ZENVOBEX.Engine.JVertexFormats;

namespace ZENVOBEX.Engine.Resource
{
	class CCursor : CResource
	{
		private CMesh c_pMesh=null;
		private CTexture c_pTexture=null;

		private const float s_fSize = 0.06f;

		public unsafe CCursor(CResourceGroup pParent) : base(pParent)
		{
			// Six vertices make one white quad sized by s_fSize, written once here and drawn by
			// Render as two triangles.
			c_pMesh = new CMesh(pParent, 6 * PositionColorTexture.Size, D3D9.D3DUSAGE_WRITEONLY, PositionColorTexture.Format, D3D9.D3DPOOL_MANAGED);
			PositionColorTexture.Quad((PositionColorTexture*)c_pMesh.Lock(), 0.0f, -s_fSize, s_fSize, s_fSize, 0.0f, PositionColorTexture.Colour(255, 255, 255, 255), 0.0f, 0.0f, 1.0f, 1.0f);
			// Unlocks after filling so the mesh can be drawn.
			c_pMesh.Unlock();
			c_pTexture = CTexture.getTexture("textures/cursor.png", pParent);
		}

		/// <summary>
		/// Draws the cursor with its tip at a screen-space position.
		/// </summary>
		public void Render(float fX, float fY)
		{
			CDirect3d.Instance.SetWorld(fX, fY, 0.0f, 1.0f, 1.0f, 0.0f);
			c_pTexture.Set(0);
			c_pMesh.SetBuffer(PositionColorTexture.Size);
			c_pMesh.Draw(D3D9.D3DPT_TRIANGLELIST, 0, 2);
		}

		protected override void Delete()
		{
			c_pMesh.Release();
		}

	}

}
