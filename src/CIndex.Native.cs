/*
 * Holds an unmanaged Direct3D 9 index buffer sized for 16-bit indices, with its pointer kept in an
 * unmanaged block allocated at construction. Callers fill it between Lock and Unlock through a
 * ushort pointer, bind it with SetIndices, and Delete releases the buffer and frees the block.
 */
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
			/// A managed buffer of 16-bit indices.
			/// </summary>
			partial class CIndex
			{
				internal unsafe struct __NOGC
				{
					public IDirect3DIndexBuffer9* pBuffer;
				}

				public unsafe CIndex(CResourceGroup pParent, uint iCount) : base(pParent)
				{
					NOGC = (CIndex.__NOGC*)Marshal.AllocHGlobal(sizeof(CIndex.__NOGC));
					// Two bytes per 16-bit index, so 300 indices ask for 600 bytes; the managed
					// pool keeps the contents through a device reset.
					CDirect3d.Check(CDirect3d.Instance.Device->CreateIndexBuffer(iCount * 2, D3D9.D3DUSAGE_WRITEONLY, D3D9.D3DFMT_INDEX16, D3D9.D3DPOOL_MANAGED, &NOGC->pBuffer, null), "CreateIndexBuffer");
				}

				public unsafe ushort* Lock()
				{
					void* pData;
					// An offset and size of zero lock the whole buffer.
					CDirect3d.Check(Buffer->Lock(0, 0, &pData, 0), "Lock index buffer");
					return (ushort*)pData;
				}

				public unsafe void Unlock()
				{
					CDirect3d.Check(Buffer->Unlock(), "Unlock index buffer");
				}

				/// <summary>
				/// Binds the indices to the device.
				/// </summary>
				public unsafe void SetIndices()
				{
					CDirect3d.Check(CDirect3d.Instance.Device->SetIndices(Buffer), "SetIndices");
				}

				protected override unsafe void Delete()
				{
					Buffer->Release();
					Marshal.FreeHGlobal((IntPtr)NOGC);
				}
			}
		}
	}
}
