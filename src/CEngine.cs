using System;
using ZENVOBEX.Engine.Sound;
using ZENVOBEX.Engine.MouseManager;

	namespace ZENVOBEX
	{
		namespace Engine
		{
			/// <summary>
			/// This class is more or less just a game hub. All other classes are accesed via this one.
			/// Engine is a singleton
			/// </summary>
			partial class CEngine
			{
				/// <summary>
				/// The single instance object of cEngine
				/// </summary>
				private static CEngine g_pInstance;

				private unsafe HWND__*		c_hWindow;

				private bool				c_bGameActive;
				private DateTime 			c_vDateTime;

				private CSoundManager		c_pSoundManager;
				
				private CGamePhase			c_pGamePhase;
				
				private CMouseManager	c_pMouseManager;

				/// <summary>
				/// Unlike the other CreateInstance methods, this does not check for an existing
				/// instance.
				/// </summary>
				public static unsafe CEngine CreateInstance(HINSTANCE__* hInstance, int[] vScreenSize, bool bWindowedMode)
				{
					CEngine pEngine = new CEngine(hInstance, vScreenSize, bWindowedMode);
					return pEngine;
				}
				
				//Accesors
				public unsafe HWND__* Window
				{
					get{return c_hWindow;}
				}

				public CGamePhase GamePhase
				{
					set
					{
						// The old phase is unloaded before the new one loads. c_pGamePhase stays
						// null during Load, so if Load throws the engine is left without a phase.
						// A null value throws at Load after the old phase is already unloaded.
						if(c_pGamePhase != null)
							c_pGamePhase.Unload();
						c_pGamePhase = null;
						value.Load();
						c_pGamePhase = value;
						// Records when the new phase became active.
						c_vDateTime = DateTime.Now;
					}
				}

				public CMouseManager MouseManager
				{
					get{return c_pMouseManager;}
				}

				public static CEngine Instance
				{
					get
					{
						if(g_pInstance != null)
							return g_pInstance;
						throw new Exception("cEngine class instance requisted without being created");
					}
				}

				public void Dispose()
				{
					if(c_pGamePhase != null)
						c_pGamePhase.Unload();
					c_pGamePhase = null;
					CResourceGroup.Instance.Release();
					c_pForm.Dispose();
					GC.SuppressFinalize(this);
				}
			}
		}
	}
