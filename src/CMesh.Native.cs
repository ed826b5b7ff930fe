using System;
using System.Runtime.InteropServices;

using ZENVOBEX.Engine.DirectX;

namespace ZENVOBEX
{
	namespace Engine
	{
		namespace Resource
		{
			/// <summary>
			/// A vertex buffer.
			/// </summary>
			partial class CMesh
			{
				internal unsafe struct __NOGC
				{
					public IDirect3DVertexBuffer9* pBuffer;
				}

				/// <param name="iLength">Length in bytes</param>
				/// <param name="pool">D3DPOOL_MANAGED keeps its contents through a device reset</param>
				public CMesh(CResourceGroup pParent, uint iLength, uint dwUsage, uint dwFvf, int pool) : base(pParent)
				{
					BaseCreate(iLength, dwUsage, dwFvf, pool);
				}

				public uint Length
				{
					get{return c_iLength;}
				}

				private unsafe void CreateMesh()
				{
					CDirect3d.Check(CDirect3d.Instance.Device->CreateVertexBuffer(c_iLength, c_dwUsage, c_dwFvf, c_dwPool, &NOGC->pBuffer, null), "CreateVertexBuffer");
				}

				/// <summary>
				/// Locks the whole buffer for writing.
				/// </summary>
				public unsafe void* Lock()
				{
					void* pData;
					CDirect3d.Check(NOGC->pBuffer->Lock(0, 0, &pData, 0), "Lock vertex buffer");
					c_bLocked = true;
					return pData;
				}

				public unsafe void Unlock()
				{
					CDirect3d.Check(NOGC->pBuffer->Unlock(), "Unlock vertex buffer");
					c_bLocked = false;
				}

				/// <summary>
				/// Sets this buffer as stream 0 with its vertex format.
				/// </summary>
				public unsafe void SetBuffer(IDirect3DDevice9* pDevice, uint pStride)
				{
					CDirect3d.Check(pDevice->SetStreamSource(0, NOGC->pBuffer, 0, pStride), "SetStreamSource");
					CDirect3d.Check(pDevice->SetFVF(c_dwFvf), "SetFVF");
				}

				/// <summary>
				/// Draws from this buffer, which must be set.
				/// </summary>
				public unsafe void Draw(int iType, uint iStartVertex, uint iCount)
				{
					CDirect3d.Check(CDirect3d.Instance.Device->DrawPrimitive(iType, iStartVertex, iCount), "DrawPrimitive");
				}

				/// <summary>
				/// A new buffer with the stored length, usage, format and pool. A managed buffer
				/// kept its contents through the reset, so they are copied into the new one.
				/// </summary>
				public unsafe void Recreate()
				{
					byte[] pContents = null;
					if(DeviceLossSafe)
					{
						pContents = new byte[c_iLength];
						Marshal.Copy((IntPtr)Lock(), pContents, 0, (int)c_iLength);
						Unlock();
					}
					NOGC->pBuffer->Release();
					CreateMesh();
					if(pContents != null)
					{
						Marshal.Copy(pContents, 0, (IntPtr)Lock(), (int)c_iLength);
						Unlock();
					}
				}

				/// <summary>
				/// Frees the buffer once, however often the mesh is released.
				/// </summary>
				protected override unsafe void Delete()
				{
					if(NOGC == null)
						return;
					if(c_bLocked)
						Unlock();
					g_pMeshes.Remove(this);
					NOGC->pBuffer->Release();
					Marshal.FreeHGlobal((IntPtr)NOGC);
					NOGC = null;
				}
			}
		}
	}
}
