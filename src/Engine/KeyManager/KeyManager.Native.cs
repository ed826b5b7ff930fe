using System;
using System.Text;
using System.Windows.Forms;

namespace ZENVOBEX.Engine.KeyManager
{
	/// <summary>
	/// The window's key events go into the chart here, indexed by their System.Windows.Forms.Keys
	/// value; Push hands them on once a frame.
	/// </summary>
	unsafe partial class CKeyManager
	{
		bool[] c_bKeysDown;
		StringBuilder c_pTyping = new StringBuilder();
		string c_pTyped = "";

		CKeyManager(HWND__* hWindow)
		{
			c_bKeysDown = new bool[c_sChart.Length];
			Control pWindow = Control.FromHandle((IntPtr)hWindow);
			pWindow.KeyDown += (s, e) => SetKey(e.KeyCode, true);
			pWindow.KeyUp += (s, e) => SetKey(e.KeyCode, false);
			pWindow.KeyPress += (s, e) =>
			{
				if(!char.IsControl(e.KeyChar))
					c_pTyping.Append(e.KeyChar);
			};
		}

		void SetKey(Keys eKey, bool bDown)
		{
			if((int)eKey < c_bKeysDown.Length)
				c_bKeysDown[(int)eKey] = bDown;
		}

		/// <summary>
		/// Once a frame: every key's state, and the characters typed since the last frame.
		/// </summary>
		public void Push()
		{
			for(int n = 0; n < c_sChart.Length; n++)
				c_sChart[n].Push(c_bKeysDown[n]);
			c_pTyped = c_pTyping.ToString();
			c_pTyping.Length = 0;
		}

		public SKeyState GetKey(Keys eKey)
		{
			return GetKey((Byte)eKey);
		}

		/// <summary>
		/// The characters typed during the last frame.
		/// </summary>
		public string Typed
		{
			get{return c_pTyped;}
		}
	}
}
