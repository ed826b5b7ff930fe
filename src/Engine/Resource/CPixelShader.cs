using System.Windows.Forms;

namespace ZENVOBEX.Engine.Resource
{
	/// <summary>
	/// Reads the native pointer stored at the start of the block NOGC points to.
	/// </summary>
	unsafe class CPixelShader : CResource
	{
		protected void* NOGC;

		public IDirect3DPixelShader9 * Shader
		{
			get { return (IDirect3DPixelShader9*)(*(int*)NOGC); }
		}
	}
}
