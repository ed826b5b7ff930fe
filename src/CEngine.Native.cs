using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using ZENVOBEX.Engine.DirectX;
using ZENVOBEX.Engine.KeyManager;
using ZENVOBEX.Engine.MouseManager;
using ZENVOBEX.Engine.Resource;
using ZENVOBEX.Engine.Sound;

namespace ZENVOBEX
{
	namespace Engine
	{
		partial class CEngine
		{
			private Form	c_pForm;

			private unsafe CEngine(HINSTANCE__* hInstance, int[] vScreenSize, bool bWindowedMode)
			{
				g_pInstance = this;

				c_pForm = new Form();
				c_pForm.Text = "Game";
				c_pForm.ClientSize = new Size(vScreenSize[0], vScreenSize[1]);
				c_pForm.FormBorderStyle = FormBorderStyle.FixedSingle;
				c_pForm.MaximizeBox = false;
				c_pForm.KeyPreview = true;
				c_pForm.FormClosed += delegate { c_bGameActive = false; };
				c_pForm.HandleDestroyed += delegate { c_bGameActive = false; };
				c_pForm.Show();
				c_hWindow = (HWND__*)c_pForm.Handle;
				c_bGameActive = true;

				CDirect3d.CreateInstance(CResourceGroup.Instance, c_hWindow, vScreenSize, bWindowedMode);
				CDirectMouse.CreateInstance(CResourceGroup.Instance, c_hWindow);
				CKeyManager.CreateInstance(c_hWindow);
				c_pMouseManager = new CMouseManager();
				c_pSoundManager = CSoundManager.Instance;
			}

			/// <summary>
			/// Runs frames until the window is closed or a phase ends the game.
			/// </summary>
			public void Run()
			{
				while(Frame())
				{
				}
			}

			/// <summary>
			/// One frame: messages, device, input, the phase and sound. Returns false once the
			/// game has ended.
			/// </summary>
			public bool Frame()
			{
				Application.DoEvents();
				if(!c_bGameActive)
					return false;

				// A lost device draws nothing; once it is reset the meshes are rebuilt and the
				// phase restores what it needs.
				if(CDirect3d.Instance.Restore())
				{
					CMesh.RecreateObjects();
					c_pGamePhase.Restore();
				}
				if(CDirect3d.Instance.DeviceLost)
				{
					Thread.Sleep(20);
					return true;
				}

				DateTime vNow = DateTime.Now;
				float fTimeDiff = (float)(vNow - c_vDateTime).TotalSeconds;
				c_vDateTime = vNow;

				CDirectMouse.Instance.Read();
				c_pMouseManager.Update();
				CKeyManager.Instance.Push();

				CPhaseReturnData pReturn = c_pGamePhase.Run(fTimeDiff);
				c_pSoundManager.Update(fTimeDiff);

				// No next phase ends the game; the current one stays; another one takes over.
				if(pReturn == null || pReturn.pNextPhase == null)
					c_bGameActive = false;
				else if(pReturn.pNextPhase != c_pGamePhase)
					GamePhase = pReturn.pNextPhase;
				return c_bGameActive;
			}
		}
	}
}
