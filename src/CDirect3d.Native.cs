using System;
using System.Runtime.InteropServices;

namespace ZENVOBEX
{
	namespace Engine
	{
		namespace DirectX
		{
			/// <summary>
			/// The unmanaged half of CDirect3d; the device pointer comes first.
			/// </summary>
			unsafe struct CDirect3d__NOCG
			{
				public IDirect3DDevice9*		pDevice;
				public IDirect3D9*				pDirect3d;
				public D3DPRESENT_PARAMETERS	vParameters;
			}

			partial class CDirect3d
			{
				private unsafe CDirect3d(CResourceGroup pParent, HWND__* hWindow, int[] vScreenSize, bool bWindowedMode) : base(pParent)
				{
					NOGC = (CDirect3d__NOCG*)Marshal.AllocHGlobal(sizeof(CDirect3d__NOCG));
					*NOGC = new CDirect3d__NOCG();
					NOGC->pDirect3d = Module.Direct3DCreate9(D3D9.D3D_SDK_VERSION);
					if(NOGC->pDirect3d == null)
						throw new Exception("Direct3D 9 could not be created.");

					NOGC->vParameters.BackBufferWidth = (uint)vScreenSize[0];
					NOGC->vParameters.BackBufferHeight = (uint)vScreenSize[1];
					NOGC->vParameters.BackBufferFormat = D3D9.D3DFMT_UNKNOWN;
					NOGC->vParameters.BackBufferCount = 1;
					NOGC->vParameters.SwapEffect = D3D9.D3DSWAPEFFECT_DISCARD;
					NOGC->vParameters.hDeviceWindow = hWindow;
					NOGC->vParameters.Windowed = bWindowedMode ? 1 : 0;
					NOGC->vParameters.EnableAutoDepthStencil = 1;
					NOGC->vParameters.AutoDepthStencilFormat = D3D9.D3DFMT_D16;
					Check(NOGC->pDirect3d->CreateDevice(D3D9.D3DADAPTER_DEFAULT, D3D9.D3DDEVTYPE_HAL, hWindow, D3D9.D3DCREATE_SOFTWARE_VERTEXPROCESSING, &NOGC->vParameters, &NOGC->pDevice), "CreateDevice");
					c_bDeviceLost = false;
					SetRenderStates();
				}

				/// <summary>
				/// Unlit, two-sided and blended by alpha, with the texture modulated by the
				/// vertex colour; a reset sets them back to the device's defaults.
				/// </summary>
				private unsafe void SetRenderStates()
				{
					Check(Device->SetRenderState(D3D9.D3DRS_LIGHTING, 0), "SetRenderState");
					Check(Device->SetRenderState(D3D9.D3DRS_CULLMODE, D3D9.D3DCULL_NONE), "SetRenderState");
					Check(Device->SetRenderState(D3D9.D3DRS_ZENABLE, 0), "SetRenderState");
					Check(Device->SetRenderState(D3D9.D3DRS_ALPHABLENDENABLE, 1), "SetRenderState");
					Check(Device->SetRenderState(D3D9.D3DRS_SRCBLEND, D3D9.D3DBLEND_SRCALPHA), "SetRenderState");
					Check(Device->SetRenderState(D3D9.D3DRS_DESTBLEND, D3D9.D3DBLEND_INVSRCALPHA), "SetRenderState");
					Check(Device->SetTextureStageState(0, D3D9.D3DTSS_COLOROP, D3D9.D3DTOP_MODULATE), "SetTextureStageState");
					Check(Device->SetTextureStageState(0, D3D9.D3DTSS_ALPHAOP, D3D9.D3DTOP_MODULATE), "SetTextureStageState");
				}

				/// <summary>
				/// The screen space that menus and the cursor share: x from -4/3 to 4/3 and y
				/// from -1 (bottom) to 1 (top).
				/// </summary>
				public unsafe void SetScreenView()
				{
					D3DXMATRIX vMatrix;
					SetTransform(D3D9.D3DTS_PROJECTION, *Module.D3DXMatrixOrthoLH(&vMatrix, 8.0f / 3.0f, 2.0f, 0.0f, 1.0f));
					SetTransform(D3D9.D3DTS_VIEW, *Module.D3DXMatrixIdentity(&vMatrix));
					SetTransform(D3D9.D3DTS_WORLD, vMatrix);
				}

				/// <summary>
				/// A view of the level plane z = 0 from (fX, fY, -fZ); at distance fZ the screen
				/// shows fZ * ViewScale to each side of the centre in screen-space units.
				/// </summary>
				public unsafe void SetLevelView(float fX, float fY, float fZ)
				{
					D3DXMATRIX vMatrix;
					SetTransform(D3D9.D3DTS_PROJECTION, *Module.D3DXMatrixPerspectiveFovLH(&vMatrix, s_fFov, 4.0f / 3.0f, 1.0f, 1000.0f));
					SetTransform(D3D9.D3DTS_VIEW, *Module.D3DXMatrixTranslation(&vMatrix, -fX, -fY, fZ));
				}

				private const float s_fFov = (float)System.Math.PI / 4.0f;

				/// <summary>
				/// tan(fov / 2): a screen-space position times the distance times this is the
				/// offset on the level plane.
				/// </summary>
				public static float ViewScale
				{
					get{return (float)System.Math.Tan(s_fFov / 2.0f);}
				}

				/// <summary>
				/// Sets the world transform to a move by (fX, fY, fZ), scaled first and turned by
				/// fR about z.
				/// </summary>
				public unsafe void SetWorld(float fX, float fY, float fZ, float fScaleX, float fScaleY, float fR)
				{
					D3DXMATRIX vScale, vTurn, vMove;
					Module.D3DXMatrixScaling(&vScale, fScaleX, fScaleY, 1.0f);
					Module.D3DXMatrixRotationZ(&vTurn, fR);
					Module.D3DXMatrixTranslation(&vMove, fX, fY, fZ);
					Module.D3DXMatrixMultiply(&vScale, &vScale, &vTurn);
					SetTransform(D3D9.D3DTS_WORLD, *Module.D3DXMatrixMultiply(&vScale, &vScale, &vMove));
				}

				/// <summary>
				/// Throws with the call's name when a Direct3D result is a failure.
				/// </summary>
				public static void Check(int iResult, string pCall)
				{
					if(iResult < 0)
						throw new Exception(pCall + " failed: 0x" + iResult.ToString("X8"));
				}

				/// <summary>
				/// Tests the device: DeviceLost is set while it is lost. Once it can be reset it is,
				/// and true is returned so that what the reset cleared is made again.
				/// </summary>
				public unsafe bool Restore()
				{
					int iResult = Device->TestCooperativeLevel();
					c_bDeviceLost = iResult != D3D9.D3D_OK;
					if(iResult != D3D9.D3DERR_DEVICENOTRESET || Device->Reset(&NOGC->vParameters) != D3D9.D3D_OK)
						return false;
					c_bDeviceLost = false;
					SetRenderStates();
					return true;
				}

				/// <summary>
				/// Clears the screen and starts drawing a frame.
				/// </summary>
				public unsafe void BeginFrame(uint iColour)
				{
					Check(Device->Clear(0, null, D3D9.D3DCLEAR_TARGET | D3D9.D3DCLEAR_ZBUFFER, iColour, 1.0f, 0), "Clear");
					Check(Device->BeginScene(), "BeginScene");
				}

				/// <summary>
				/// Ends the frame and shows it; a device lost meanwhile is noted, not thrown.
				/// </summary>
				public unsafe void EndFrame()
				{
					Check(Device->EndScene(), "EndScene");
					int iResult = Device->Present(null, null, null, null);
					if(iResult == D3D9.D3DERR_DEVICELOST)
						c_bDeviceLost = true;
					else
						Check(iResult, "Present");
				}

				/// <summary>
				/// A frame of one colour.
				/// </summary>
				public void RenderBlank(uint iColour)
				{
					BeginFrame(iColour);
					EndFrame();
				}

				/// <summary>
				/// Sets one of the device's transforms.
				/// </summary>
				public unsafe void SetTransform(int iState, D3DXMATRIX vMatrix)
				{
					Check(Device->SetTransform(iState, &vMatrix), "SetTransform");
				}

				protected override unsafe void Delete()
				{
					Device->Release();
					NOGC->pDirect3d->Release();
					Marshal.FreeHGlobal((IntPtr)NOGC);
				}
			}
		}
	}
}
