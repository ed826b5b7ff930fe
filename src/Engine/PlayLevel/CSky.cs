using System.Windows.Forms;

using ZENVOBEX.Engine.Resource;

using ZENVOBEX.Engine.Rendering;

using ZENVOBEX.Engine.Math;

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
	}
}
