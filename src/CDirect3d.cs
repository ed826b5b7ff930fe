using System;
using ZENVOBEX.Logs;

namespace ZENVOBEX
{
	namespace Engine
	{
		namespace DirectX
		{
			/// <summary>
			/// This is a IO base class for direct3d, it handles all direct3d IO. It's also a singleton! 
			/// </summary>
			partial class CDirect3d : CResource
			{
				private static CDirect3d g_pInstance;

				/// <summary>
				/// Points to unmanaged memory, so its contents are not moved by the garbage
				/// collector.
				/// </summary>
				private unsafe CDirect3d__NOCG* NOGC;

				private bool	c_bDeviceLost;

				public unsafe IDirect3DDevice9* Device
				{
					get{
						// The device pointer must be the first field of the NOGC block.
						return *(IDirect3DDevice9**) NOGC;
					}
				}

				public bool DeviceLost
				{
					get{return c_bDeviceLost;}
				}

				public static unsafe CDirect3d CreateInstance(CResourceGroup pParent, HWND__* hWindow, int[] vScreenSize, bool bWindowedMode)
				{
					// Only one instance may ever exist; a second creation throws instead of
					// returning the existing one.
					if(g_pInstance != null)
						throw new Exception("Instance double created for CDirect3d.");
					g_pInstance = new CDirect3d(pParent, hWindow, vScreenSize, bWindowedMode);
					return g_pInstance;
				}

				/// <summary>
				/// The single instance object of cDirect3d
				/// </summary>
				public static CDirect3d Instance
				{
					get
					{
						if(g_pInstance != null)
							return g_pInstance;
						// CreateInstance must have run before any access.
						throw new Exception("cDirect3d class instance requested without being created");
					}
				}

				public new void Dispose()
				{
					GC.SuppressFinalize(this);
				}
			}
		}
	}
}
