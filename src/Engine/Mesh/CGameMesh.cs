using System.Windows.Forms;

using ZENVOBEX.Engine.Resource;
using ZENVOBEX.Engine.Rendering;

namespace ZENVOBEX.Engine.Mesh
{
	/// <summary>
	/// Holds a mesh, index and texture with their vertex and face sizes.
	/// </summary>
	class CGameMesh : CResource
	{
		private CMesh 		c_pMesh;
		private CIndex 		c_pIndex;
		private CTexture 	c_pTexture;
		private int 		c_iVertSize;
		private int 		c_iFaceSize;
	}
}
