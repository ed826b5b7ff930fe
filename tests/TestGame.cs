using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

using Xunit;
using ZENVOBEX.Engine;
using ZENVOBEX.Engine.DirectX;
using ZENVOBEX.Engine.JMenu;
using ZENVOBEX.Engine.MainMenuPhase;
using ZENVOBEX.Logs;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game as the program starts it (log, engine, main menu), on one thread of its own and in a
/// copy of the data folder, with input given through the window's own events.
/// </summary>
static unsafe class TestGame
{
	static BlockingCollection<Action> s_pWork;
	static float s_fPointerX = 400, s_fPointerY = 300;

	public static string Folder { get; private set; }
	public static CEngine Engine { get { return CEngine.Instance; } }
	public static Form Window { get { return (Form)Control.FromHandle((IntPtr)CEngine.Instance.Window); } }
	public static List<D3DDRAW> LastFrame { get { return CDirect3d.Instance.Device->LastFrame; } }

	/// <summary>
	/// Runs an action on the game's thread, starting the game the first time.
	/// </summary>
	public static void Run(Action pAction)
	{
		if (s_pWork == null)
			Start();
		Exception pError = null;
		ManualResetEventSlim pDone = new ManualResetEventSlim();
		s_pWork.Add(() => { try { pAction(); } catch (Exception e) { pError = e; } pDone.Set(); });
		pDone.Wait();
		if (pError != null)
			ExceptionDispatchInfo.Capture(pError).Throw();
	}

	public static string CopyData()
	{
		string pFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		string pData = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
		foreach (string pFile in Directory.GetFiles(pData, "*", SearchOption.AllDirectories))
		{
			string pTarget = Path.Combine(pFolder, pFile.Substring(pData.Length + 1));
			Directory.CreateDirectory(Path.GetDirectoryName(pTarget));
			File.Copy(pFile, pTarget);
		}
		Directory.CreateDirectory(Path.Combine(pFolder, "levels"));
		return pFolder;
	}

	static void Start()
	{
		s_pWork = new BlockingCollection<Action>();
		Folder = CopyData();
		Thread pThread = new Thread(() =>
		{
			Environment.CurrentDirectory = Folder;
			cErrorlog.CreateInstance("errorlog.txt", "Tests");
			CEngine.CreateInstance(null, new int[] { 800, 600 }, true).GamePhase = CMainMenu.Instance;
			// The window's first real pointer events, before the tests' own
			for (int n = 0; n < 20; n++)
			{
				Thread.Sleep(10);
				CEngine.Instance.Frame();
			}
			while (true)
				s_pWork.Take()();
		});
		pThread.IsBackground = true;
		pThread.SetApartmentState(ApartmentState.STA);
		pThread.Start();
	}

	public static void Frames(int iCount)
	{
		for (int n = 0; n < iCount; n++)
			Engine.Frame();
	}

	public static object Field(object pObject, string pName)
	{
		return pObject.GetType().GetField(pName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(pObject);
	}

	public static void SetField(object pObject, string pName, object pValue)
	{
		pObject.GetType().GetField(pName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).SetValue(pObject, pValue);
	}

	/// <summary>
	/// Raises one of the window's events, as Windows Forms does for real input.
	/// </summary>
	public static void Raise(string pEvent, EventArgs pArgs)
	{
		typeof(Control).GetMethod(pEvent, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Window, new object[] { pArgs });
	}

	/// <summary>
	/// Moves the pointer so that the game's cursor reaches a screen-space position.
	/// </summary>
	public static void MoveTo(float fX, float fY)
	{
		Raise("OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, (int)System.Math.Round(s_fPointerX), (int)System.Math.Round(s_fPointerY), 0));
		Frames(1);
		s_fPointerX += (fX - Engine.MouseManager.MouseX) * 300;
		s_fPointerY -= (fY - Engine.MouseManager.MouseY) * 300;
		Raise("OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, (int)System.Math.Round(s_fPointerX), (int)System.Math.Round(s_fPointerY), 0));
		Frames(1);
	}

	public static void Button(bool bDown)
	{
		Raise(bDown ? "OnMouseDown" : "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
		Frames(1);
	}

	public static void Click(float fX, float fY)
	{
		MoveTo(fX, fY);
		Button(true);
		Button(false);
	}

	/// <summary>
	/// The screen-space centre of a menu's item with this title, or of a list's row.
	/// </summary>
	public static PointF ItemAt(CMenu pMenu, string pTitle, int iRow = 0)
	{
		pMenu.Reval();
		for (int i = 0; ; i++)
		{
			CMenuItem pItem = pMenu.GetItem(i);
			string pName = pItem is CMenuButton ? ((CMenuButton)pItem).Title : pItem is CMenuTextbar ? ((CMenuTextbar)pItem).Title : pItem is CMenuList ? "list" : null;
			if (pName != pTitle)
				continue;
			RectangleF b = pItem.Bounds;
			float fX = (float)Field(pMenu, "c_fX"), fY = (float)Field(pMenu, "c_fY"), fScale = (float)Field(pMenu, "c_fScale");
			if (pItem is CMenuList)
				return new PointF(fX + b.X + fScale, fY + b.Y - fScale * (iRow + 0.5f));
			return new PointF(fX + b.X + fScale * 0.5f, fY + b.Y + b.Height * 0.5f);
		}
	}

	public static void ClickItem(CMenu pMenu, string pTitle, int iRow = 0)
	{
		PointF vAt = ItemAt(pMenu, pTitle, iRow);
		Click(vAt.X, vAt.Y);
	}

	public static void Key(Keys eKey)
	{
		Raise("OnKeyDown", new KeyEventArgs(eKey));
		Frames(1);
		Raise("OnKeyUp", new KeyEventArgs(eKey));
		Frames(1);
	}

	public static void Type(string pText)
	{
		foreach (char cTyped in pText)
			Raise("OnKeyPress", new KeyPressEventArgs(cTyped));
		Frames(1);
	}
}
