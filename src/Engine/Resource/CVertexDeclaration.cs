/*
 * Exposes a vertex declaration pointer kept in the unmanaged slot NOGC points to.
 */
using System.Windows.Forms;

namespace ZENVOBEX.Engine.Resource
{
	unsafe class CVertexDeclaration : CResource
	{
		protected void* NOGC;

		public IDirect3DVertexDeclaration9 * Declaration
		{
			get { return (IDirect3DVertexDeclaration9*)(*(int*)NOGC); }
		}
	}
}
