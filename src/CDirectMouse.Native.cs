using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ZENVOBEX
{
	namespace Engine
	{
		namespace DirectX
		{
			/// <summary>
			/// The unmanaged half of CDirectMouse; the mouse event handle sits at +8.
			/// </summary>
			unsafe struct CDirectMouse_NOGC
			{
				public IDirectInput8*			pInput;
				public void*					hMouseEvent;
				public IDirectInputDevice8*		pMouse;
			}

			partial class CDirectMouse
			{
				private unsafe CDirectMouse(CResourceGroup pParent, HWND__* hWindow) : base(pParent)
				{
					NOGC = (CDirectMouse_NOGC*)Marshal.AllocHGlobal(sizeof(CDirectMouse_NOGC));
					*NOGC = new CDirectMouse_NOGC();
					c_bSwapMouseButtons = SystemInformation.MouseButtonsSwapped;

					HINSTANCE__* hInstance = (HINSTANCE__*)Marshal.GetHINSTANCE(typeof(CDirectMouse).Module);
					CDirect3d.Check(Module.DirectInput8Create(hInstance, DInput.DIRECTINPUT_VERSION, (void**)&NOGC->pInput, null), "DirectInput8Create");
					Guid vMouse = DInput.GUID_SysMouse;
					CDirect3d.Check(NOGC->pInput->CreateDevice(&vMouse, &NOGC->pMouse, null), "CreateDevice mouse");
					CDirect3d.Check(NOGC->pMouse->SetCooperativeLevel(hWindow, DInput.DISCL_NONEXCLUSIVE | DInput.DISCL_FOREGROUND), "SetCooperativeLevel mouse");

					DIPROPDWORD vProperty = new DIPROPDWORD();
					vProperty.diph.dwSize = (uint)sizeof(DIPROPDWORD);
					vProperty.diph.dwHeaderSize = (uint)sizeof(DIPROPHEADER);
					vProperty.diph.dwHow = DInput.DIPH_DEVICE;
					vProperty.dwData = s_iBufferSize;
					CDirect3d.Check(NOGC->pMouse->SetProperty(DInput.DIPROP_BUFFERSIZE, &vProperty.diph), "SetProperty mouse");
					c_bMouseActive = NOGC->pMouse->Acquire() >= 0;
				}

				/// <summary>
				/// Reads the buffered device data: movement adds to X and Y, and the buttons move
				/// through their states (swapped when the system swaps them).
				/// </summary>
				public unsafe void Read()
				{
					DIDEVICEOBJECTDATA* pData = stackalloc DIDEVICEOBJECTDATA[s_iBufferSize];
					uint iCount = s_iBufferSize;

					if(!c_bMouseActive)
						c_bMouseActive = NOGC->pMouse->Acquire() >= 0;
					if(NOGC->pMouse->GetDeviceData((uint)sizeof(DIDEVICEOBJECTDATA), pData, &iCount, 0) < 0)
					{
						c_bMouseActive = false;
						return;
					}

					for(uint n = 0; n < iCount; n++)
					{
						bool bDown = (pData[n].dwData & 0x80) != 0;
						switch(pData[n].dwOfs)
						{
							case DInput.DIMOFS_X:
								c_iX += (int)pData[n].dwData;
								break;
							case DInput.DIMOFS_Y:
								c_iY += (int)pData[n].dwData;
								break;
							case DInput.DIMOFS_BUTTON0:
							case DInput.DIMOFS_BUTTON1:
								// Button 0 is the left one unless the system swaps them.
								if((pData[n].dwOfs == DInput.DIMOFS_BUTTON0) != c_bSwapMouseButtons)
									c_iLMouseButton = NextState(c_iLMouseButton, bDown);
								else
									c_iRMouseButton = NextState(c_iRMouseButton, bDown);
								break;
						}
					}
				}

				/// <summary>
				/// A press makes a free button Down, a release makes a held one Up.
				/// </summary>
				private static int NextState(int iState, bool bDown)
				{
					if(bDown)
						return (iState == s_iStateFree || iState == s_iStateUp) ? s_iStateDown : iState;
					return (iState == s_iStateDown || iState == s_iStatePressed) ? s_iStateUp : iState;
				}

				protected override unsafe void Delete()
				{
					NOGC->pMouse->Unacquire();
					NOGC->pMouse->Release();
					NOGC->pInput->Release();
					Marshal.FreeHGlobal((IntPtr)NOGC);
				}
			}
		}
	}
}
