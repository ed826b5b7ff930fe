using System.Windows.Forms;

using ZENVOBEX.Engine.Resource;

using ZENVOBEX.Engine.Rendering;

using ZENVOBEX.Engine.Math;
using ZENVOBEX.Engine.DirectX;
using ZENVOBEX.Engine.JVertexFormats;

namespace ZENVOBEX.Engine.PlayLevel
{
	/// <summary>
	/// Holds the sky mesh, backdrop, two cloud layers, shader and X, Y, R values.
	/// </summary>
	class CSky : CResource
	{
		private static CSky 	g_pInstance;

		private CMesh 		c_pRenderMesh;

		private CTexture 	c_pBackdrop;
		private CTexture 	c_pClouds;
		private CTexture 	c_pClouds2;

		private CPixelShader c_pShader;

		private float 		c_fX;
		private float 		c_fY;
		private float 		c_fR;

		/// <summary>
		/// The backdrop fills the screen; the clouds are drawn over it, moved by X and Y (the
		/// camera's place) and drifting with R.
		/// </summary>
		public CSky(CResourceGroup pParent) : base(pParent)
		{
			g_pInstance = this;
			c_pRenderMesh = new CMesh(pParent, 18 * PositionColorTexture.Size, D3D9.D3DUSAGE_DYNAMIC | D3D9.D3DUSAGE_WRITEONLY, PositionColorTexture.Format, D3D9.D3DPOOL_DEFAULT);
			c_pBackdrop = CTexture.getTexture("textures/backdrop.png", pParent);
			c_pClouds = CTexture.getTexture("textures/clouds.png", pParent);
			c_pClouds2 = CTexture.getTexture("textures/clouds2.png", pParent);
			c_pShader = new CPixelShader(pParent, "shaders/sky.psh");
		}

		/// <summary>
		/// Follows the camera at (fX, fY); the clouds drift on with time.
		/// </summary>
		public void Update(float fTimeDiff, float fX, float fY)
		{
			c_fX = fX;
			c_fY = fY;
			c_fR += fTimeDiff * 0.01f;
		}

		/// <summary>
		/// Draws in screen space; the near layer moves twice as fast as the far one.
		/// </summary>
		public unsafe void Render()
		{
			RGBA vWhite = PositionColorTexture.Colour(255, 255, 255, 255);
			PositionColorTexture* pVertex = (PositionColorTexture*)c_pRenderMesh.Lock();
			pVertex = PositionColorTexture.Quad(pVertex, -4.0f / 3.0f, -1.0f, 8.0f / 3.0f, 2.0f, 0.5f, vWhite, 0.0f, 0.0f, 1.0f, 1.0f);
			for (int n = 1; n <= 2; n++)
			{
				float fU = c_fX * 0.005f * n + c_fR * n, fV = -c_fY * 0.005f * n;
				pVertex = PositionColorTexture.Quad(pVertex, -4.0f / 3.0f, -1.0f, 8.0f / 3.0f, 2.0f, 0.5f, vWhite, fU, fV, fU + 1.0f, fV + 1.0f);
			}
			c_pRenderMesh.Unlock();

			CDirect3d.Instance.SetScreenView();
			CPixelShader.Set(c_pShader);
			c_pRenderMesh.SetBuffer(PositionColorTexture.Size);
			c_pBackdrop.Set(0);
			c_pRenderMesh.Draw(D3D9.D3DPT_TRIANGLELIST, 0, 2);
			c_pClouds.Set(0);
			c_pRenderMesh.Draw(D3D9.D3DPT_TRIANGLELIST, 6, 2);
			c_pClouds2.Set(0);
			c_pRenderMesh.Draw(D3D9.D3DPT_TRIANGLELIST, 12, 2);
			CPixelShader.Set(null);
		}
	}
}
