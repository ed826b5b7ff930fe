using ZENVOBEX.Engine.Graphics;
using ZENVOBEX.Engine.Resource;
using ZENVOBEX.Util.FileSystem;

namespace ZENVOBEX.Engine.Resource
{
	/// <summary>
	/// Holds a mesh and texture for a cursor resource.
	/// </summary>
	class CCursor : CResource
	{
		private CMesh c_pMesh=null;
		private CTexture c_pTexture=null;

	}

}
