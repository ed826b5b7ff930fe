using ZENVOBEX.Engine.Resource;
using ZENVOBEX.Engine.Math;

namespace ZENVOBEX.Engine.Rendering
{
	/// <summary>
	/// Holds the level mesh, side mesh and shader with the front, side and dirt textures.
	/// </summary>
	class CLevelRenderer : CResource
	{
		private   CMesh 		c_pLevelMesh;
		private   CMesh 		c_pSideMesh;
		private   CPixelShader 	c_pShader;

		private   CTexture 	c_pFrontTexture;
		private   CTexture		c_pSideTexture;
		private   CTexture		c_pDirtTexture;

		private   int[]		c_iOutlineSizes;
        private   int        c_iTopTriCount;
	}
}
