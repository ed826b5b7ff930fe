/*
 * Keeps one shared mouse object that holds the relative movement (X, Y) and a state for each of
 * the two buttons. The button getters report each press or release edge only once. Reading Down
 * returns Down and moves the state to Pressed. Reading Up returns Up and moves it to Free. So only
 * the first reader each frame sees an edge.
 */
using System;
using ZENVOBEX.Logs;

namespace ZENVOBEX
{
	namespace Engine
	{
		namespace DirectX
		{
			/// <summary>
			/// Mouse IO for direct X
			/// </summary>
			partial class CDirectMouse : CResource
			{
				private static CDirectMouse	g_pInstance;
				
				private const int	s_iBufferSize	= 16;

				/// <summary>
				/// Down and Up are one-shot edges; the getters turn them into Pressed and Free.
				/// </summary>
				private const int	s_iStateFree	= 0;
				private const int	s_iStateDown	= 1;
				private const int	s_iStatePressed	= 2;
				private const int	s_iStateUp		= 3;

				private unsafe CDirectMouse_NOGC* NOGC;

				private bool		c_bSwapMouseButtons;
				private bool		c_bMouseActive;
				private int			c_iLMouseButton;
				private int			c_iRMouseButton;
				private int			c_iX;
				private int			c_iY;

				public static unsafe CDirectMouse CreateInstance(CResourceGroup pParent, HWND__* hWindow)
				{
					// A second CreateInstance throws rather than replacing the existing instance.
					if(g_pInstance != null)
						throw new Exception("Instance double created for CDirectMouse.");
					g_pInstance = new CDirectMouse(pParent, hWindow);
					return g_pInstance;
				}

				public int X
				{
					get{return c_iX;}
					set{c_iX = value;}
				}

				public int Y
				{
					get{return c_iY;}
					set{c_iY = value;}
				}

				public int LeftButton
				{
					get
					{
						// For example, the stored Down is returned once and the next read gives
						// Pressed (2) until the state becomes Up again.
						if(c_iLMouseButton == s_iStateDown)
						{
							c_iLMouseButton = s_iStatePressed;
							return s_iStateDown;
						}
						else if(c_iLMouseButton == s_iStateUp)
						{
							c_iLMouseButton = s_iStateFree;
							return s_iStateUp;
						}
						else
							return c_iLMouseButton;
					}
				}

				public int RightButton
				{
					get
					{
						if(c_iRMouseButton == s_iStateDown)
						{
							c_iRMouseButton = s_iStatePressed;
							return s_iStateDown;
						}
						else if(c_iRMouseButton == s_iStateUp)
						{
							c_iRMouseButton = s_iStateFree;
							return s_iStateUp;
						}
						else
							return c_iRMouseButton;
					}
				}

				public unsafe void** MouseEvent
				{
					// Returns the address 8 bytes into the unmanaged NOGC block, cast to void**,
					// so the caller works on that block directly.
					get{return (void**)((byte*)NOGC + 8);}
				}

				/// <summary>
				/// The single instance object of cDirectMouse
				/// </summary>
				public static CDirectMouse Instance
				{
					get
					{
						if(g_pInstance != null)
							return g_pInstance;
						throw new Exception("CDirectMouse class instance requisted without being created");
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
