/*
 * Exposes a vertex shader and its constant table, read from two consecutive four-byte slots at
 * NOGC.
 */
using System.Windows.Forms;

namespace ZENVOBEX.Engine.Resource
{
	unsafe class CVertexShader : CResource
	{
		protected void* NOGC;

		public IDirect3DVertexShader9 * Shader
		{
			get { return (IDirect3DVertexShader9*)(*(int*)NOGC); }
		}

		public ID3DXConstantTable * Table
		{
			get { return (ID3DXConstantTable*)(*(int*)((byte*)NOGC + 4)); }
		}
	}
}
