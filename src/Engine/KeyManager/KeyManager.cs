using System;
using Microsoft.Win32;

using System.Runtime.InteropServices;

namespace ZENVOBEX.Engine.KeyManager // The Key Manager!
{
	/// <summary>
	/// Packed with no padding. The bool accessors marshal as single bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential,Pack=1)]
	struct SKeyState
	{
		public bool Previous;
		public bool Now;
		/// <summary>
		/// Call once per frame. GoingDown and GoingUp compare this frame with the one before.
		/// </summary>
		public void Push([MarshalAs(UnmanagedType.U1)] bool bValue)
		{
			Previous = Now;
			Now = bValue;
		}
		/// <summary>
		/// True only on the first frame the key is held. For example, Previous false and Now true
		/// gives true.
		/// </summary>
		public bool GoingDown {[return: MarshalAs(UnmanagedType.U1)]get { return (byte)(((!Previous) && Now)?1:0)!=0;}}
		public bool Down {[return: MarshalAs(UnmanagedType.U1)]get { return Now;}}
		/// <summary>
		/// True only on the first frame after release.
		/// </summary>
		public bool GoingUp {[return: MarshalAs(UnmanagedType.U1)]get {return (byte)((Previous && (!Now)?1:0))!=0;}}
	}
	unsafe partial class CKeyManager
	{
		#region THIS DOESNT WORK, BUT IT SEEMS EVERYTHING IS NOW DONE OUTSIDE OF THE CLASS

		// The Main Instance of the CKeyManager Class
		static CKeyManager g_pInstance;
		struct __NOGC { };
		__NOGC * NOGC;

		// returns the instance to the inputted 
		public static CKeyManager CreateInstance(HWND__* hWindow)
		{
			g_pInstance = new CKeyManager(hWindow);
			return g_pInstance;
		}
		public static CKeyManager Instance
		{
			get 
			{ 
				if (g_pInstance == null)
				{
					// CreateInstance must be called before Instance is read.
					throw new Exception("CDirectMouse class instance requisted without being created");
				}
				return g_pInstance; 
			}
		}
		#endregion

		/// <summary>
		/// That is 239 slots. GetKey indexes with a Byte, so codes above 238 throw.
		/// </summary>
		SKeyState[] c_sChart = new SKeyState[(210+28+1)]; // 210 is 'number of keys + 1'
		int c_iKeyPressed; 

		public SKeyState GetKey(Byte cNumber)
		{
			SKeyState sTemporary = c_sChart[cNumber];	// get the value
			return sTemporary;	// return the value
		}
	}
}
