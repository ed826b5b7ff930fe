using System.Collections;
using System.Windows.Forms;

using ZENVOBEX.Engine.Resource;

namespace ZENVOBEX.Engine.Sound
{
	/// <summary>
	/// Single shared instance made on first access; the DirectSound device pointer is read from
	/// NOGC.
	/// </summary>
	unsafe class CSoundManager
	{
		private static CSoundManager g_pInstance = null;

		private void* NOGC;

		private ArrayList c_pSounds;

		private CMusic c_pMusic;

		public void Clean()
		{
		}

		
		
		public void Update(float fTimeDiff)
		{

		     // Called every frame so the music keeps running.
		     c_pMusic.KeepPlaying();
		}

		public IDirectSound8 * Device
		{
			get { return (IDirectSound8*)(*(int*)NOGC); }
		}

		public static CSoundManager Instance
		{
			get
			{
				if (g_pInstance == null) {
					g_pInstance = new CSoundManager();
				}
				return g_pInstance;
			}
		}

	}

	unsafe class CMusic
	{
		private void* NOGC;

		private bool c_bLoaded;
	}
}
