using System;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.InteropServices;

using ZENVOBEX;
using ZENVOBEX.Logs;
using ZENVOBEX.Engine.DirectX;
using ZENVOBEX.Engine.Math;

namespace ZENVOBEX
{
	namespace Engine
	{
		namespace Resource
		{
			partial class CMesh : CResource
			{
				/// <summary>
				/// Every mesh built through BaseCreate is kept here so RecreateObjects can rebuild
				/// all of them.
				/// </summary>
				private static ArrayList		g_pMeshes = new ArrayList();

				private bool					c_bLocked;
				protected unsafe CMesh.__NOGC*	NOGC;
				private uint	c_iLength;
				private uint	c_dwUsage;
				private uint	c_dwFvf;
				private int		c_dwPool;

				private unsafe void BaseCreate(uint iLength, uint dwUsage, uint dwFvf, int pool)
				{
					NOGC			= (CMesh.__NOGC*)Marshal.AllocHGlobal(sizeof(CMesh.__NOGC));
					// The creation parameters are stored before CreateMesh so the mesh can later
					// be rebuilt with the same values.
					c_iLength		= iLength;
					c_dwUsage		= dwUsage;
					c_dwPool		= pool;
					c_dwFvf			= dwFvf;

					// Registered before CreateMesh, so a mesh stays in the list even if creation
					// throws.
					g_pMeshes.Add(this);

					CreateMesh();
				}

				/// <summary>
				/// Tells the device about this mesh to set it as the current mesh.<br/>
				/// Will recieve a stride to set it when doing shaders.
				/// </summary>
				public unsafe void SetBuffer(uint pStride)
				{
					SetBuffer(CDirect3d.Instance.Device, pStride);
				}

				/// <summary>
				/// Releases the mesh
				/// </summary>
				public void Release()
				{
					// The buffer is unlocked before it is released.
					if(c_bLocked)
						Unlock();
					Dispose();
				}

                /// <summary>
                /// Returns true if the mesh survives a device loss.
                /// </summary>
                public bool DeviceLossSafe
                {
                    get
                    {
                        // Tests bit 0 of the Direct3D 9 pool. D3DPOOL_MANAGED (1) is restored by
                        // Direct3D after a device loss, while D3DPOOL_DEFAULT (0) is not.
                        return (c_dwPool & 0x00000001) != 0;
                    }
                }

                public static void RecreateObjects()
                {
                    // Every registered mesh is recreated, whether or not it is DeviceLossSafe.
                    for(int n = 0; n < g_pMeshes.Count; n++)
                        ((CMesh)g_pMeshes[n]).Recreate();
                }

                protected new void Dispose()
                {
                    base.Dispose();
                }
            }
        }
    }
}
