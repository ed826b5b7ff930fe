using System.Windows.Forms;

using ZENVOBEX.Engine.Resource;
using ZENVOBEX.Engine.DirectX;
using ZENVOBEX.Engine.JVertexFormats;
using ZENVOBEX.Util.XML;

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

		/// <summary>
		/// Built from an entry of the mesh list: its texture file, its vertices as x;y;z;u;v
		/// and its faces as three vertex indexes each.
		/// </summary>
		public unsafe CGameMesh(CResourceGroup pParent, FileNode pEntry) : base(pParent)
		{
			float[] pVertices = FileNode.GetValuesFloat(pEntry.GetAttributeValue("vertices"));
			float[] pFaces = FileNode.GetValuesFloat(pEntry.GetAttributeValue("faces"));
			c_iVertSize = pVertices.Length / 5;
			c_iFaceSize = pFaces.Length / 3;

			c_pMesh = new CMesh(pParent, (uint)c_iVertSize * PositionColorTexture.Size, D3D9.D3DUSAGE_WRITEONLY, PositionColorTexture.Format, D3D9.D3DPOOL_MANAGED);
			PositionColorTexture* pVertex = (PositionColorTexture*)c_pMesh.Lock();
			for (int n = 0; n < c_iVertSize; n++)
				pVertex[n] = new PositionColorTexture(pVertices[n * 5], pVertices[n * 5 + 1], pVertices[n * 5 + 2], PositionColorTexture.Colour(255, 255, 255, 255), pVertices[n * 5 + 3], pVertices[n * 5 + 4]);
			c_pMesh.Unlock();

			c_pIndex = new CIndex(pParent, (uint)pFaces.Length);
			ushort* pIndex = c_pIndex.Lock();
			for (int n = 0; n < pFaces.Length; n++)
				pIndex[n] = (ushort)pFaces[n];
			c_pIndex.Unlock();

			c_pTexture = CTexture.getTexture(pEntry.GetAttributeValue("texture"), pParent);
		}

		public int VertSize
		{
			get { return c_iVertSize; }
		}

		public int FaceSize
		{
			get { return c_iFaceSize; }
		}

		/// <summary>
		/// Draws the mesh turned by fR about z and moved to (fX, fY, fZ).
		/// </summary>
		public unsafe void Render(float fX, float fY, float fZ, float fR)
		{
			CDirect3d.Instance.SetWorld(fX, fY, fZ, 1.0f, 1.0f, fR);
			c_pTexture.Set(0);
			c_pMesh.SetBuffer(PositionColorTexture.Size);
			c_pIndex.SetIndices();
			CDirect3d.Check(CDirect3d.Instance.Device->DrawIndexedPrimitive(D3D9.D3DPT_TRIANGLELIST, 0, 0, (uint)c_iVertSize, 0, (uint)c_iFaceSize), "DrawIndexedPrimitive");
		}
	}
}
