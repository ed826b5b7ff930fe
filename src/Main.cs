using System;
using System.Runtime.InteropServices;

using ZENVOBEX.Logs;
using ZENVOBEX.Engine;
using ZENVOBEX.Engine.MainMenuPhase;

namespace ZENVOBEX
{
	/// <summary>
	/// The program's start: the log, the engine and its first phase, then the engine's loop.
	/// </summary>
	static class CMain
	{
		[STAThread]
		static unsafe int Main()
		{
			cErrorlog.CreateInstance("errorlog.txt", "Game");
			try
			{
				CEngine pEngine = CEngine.CreateInstance((HINSTANCE__*)Marshal.GetHINSTANCE(typeof(CMain).Module), new int[] { 800, 600 }, true);
				pEngine.GamePhase = CMainMenu.Instance;
				pEngine.Run();
				pEngine.Dispose();
			}
			catch(Exception e)
			{
				// Whatever escapes a phase ends the program with an error code.
				cErrorlog.Instance.Exception("The game stopped", e);
				cErrorlog.Instance.Dispose();
				return 1;
			}
			cErrorlog.Instance.Dispose();
			return 0;
		}
	}
}
