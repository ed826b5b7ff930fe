// Stand-in for the DirectInput 8 mouse. A device bound to a window (SetCooperativeLevel) is fed by
// that Windows Forms window's own mouse events: relative X and Y movement and presses and releases
// of the physical buttons 0 and 1, kept in a buffer of the size set with DIPROP_BUFFERSIZE (newer
// events are lost once it is full) and read with GetDeviceData while acquired.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>Constants of dinput.h that the program uses.</summary>
public static class DInput
{
	public const uint DIRECTINPUT_VERSION = 0x0800;
	public const int DI_OK = 0, DI_BUFFEROVERFLOW = 1;
	public const int DIERR_INVALIDPARAM = unchecked((int)0x80070057);
	public const int DIERR_NOTACQUIRED = unchecked((int)0x8007000C);
	public const uint DISCL_NONEXCLUSIVE = 0x2, DISCL_FOREGROUND = 0x4;
	public const uint DIMOFS_X = 0, DIMOFS_Y = 4, DIMOFS_BUTTON0 = 12, DIMOFS_BUTTON1 = 13;
	public const int DIPROP_BUFFERSIZE = 1;
	public const uint DIPH_DEVICE = 0;
	public static readonly Guid GUID_SysMouse = new Guid("6F1D2B60-D5A0-11CF-BFC7-444553540000");
}

public struct DIPROPHEADER
{
	public uint dwSize, dwHeaderSize, dwObj, dwHow;
}

public struct DIPROPDWORD
{
	public DIPROPHEADER diph;
	public uint dwData;
}

public unsafe struct DIDEVICEOBJECTDATA
{
	public uint dwOfs, dwData, dwTimeStamp, dwSequence;
	public void* uAppData;
}

public unsafe struct IDirectInput8
{
	/// <summary>
	/// Only the system mouse can be created, whereas DirectInput 8 also makes keyboard and game
	/// controller devices.
	/// </summary>
	public int CreateDevice(Guid* rguid, IDirectInputDevice8** ppDevice, void* pUnkOuter)
	{
		if(*rguid != DInput.GUID_SysMouse)
			return DInput.DIERR_INVALIDPARAM;
		*ppDevice = (IDirectInputDevice8*)Handles.Add(new DIMouse());
		return DInput.DI_OK;
	}

	public uint Release()
	{
		fixed(IDirectInput8* p = &this) Handles.Release(p);
		return 0;
	}
}

class DIMouse
{
	public Queue<DIDEVICEOBJECTDATA> Events = new Queue<DIDEVICEOBJECTDATA>();
	public int BufferSize;
	public bool Acquired, Overflow, Moved;
	public int LastX, LastY;
	uint c_iSequence;

	public void Add(uint dwOfs, int iData)
	{
		if(!Acquired)
			return;
		if(Events.Count >= BufferSize)
		{
			Overflow = true;
			return;
		}
		Events.Enqueue(new DIDEVICEOBJECTDATA { dwOfs = dwOfs, dwData = (uint)iData, dwTimeStamp = (uint)Environment.TickCount, dwSequence = ++c_iSequence });
	}

	public void Bind(Control pWindow)
	{
		pWindow.MouseMove += (s, e) =>
		{
			if(Moved && e.X != LastX)
				Add(DInput.DIMOFS_X, e.X - LastX);
			if(Moved && e.Y != LastY)
				Add(DInput.DIMOFS_Y, e.Y - LastY);
			LastX = e.X; LastY = e.Y; Moved = true;
		};
		pWindow.MouseDown += (s, e) => Button(e.Button, 0x80);
		pWindow.MouseUp += (s, e) => Button(e.Button, 0);
	}

	void Button(MouseButtons eButton, int iData)
	{
		// Windows Forms reports the logical buttons; DirectInput reports the physical ones.
		bool bPrimary = eButton == MouseButtons.Left;
		if(eButton != MouseButtons.Left && eButton != MouseButtons.Right)
			return;
		Add(bPrimary != SystemInformation.MouseButtonsSwapped ? DInput.DIMOFS_BUTTON0 : DInput.DIMOFS_BUTTON1, iData);
	}
}

public unsafe struct IDirectInputDevice8
{
	DIMouse Mouse
	{
		get { fixed(IDirectInputDevice8* p = &this) return Handles.Get<DIMouse>(p); }
	}

	/// <summary>
	/// dwFlags is ignored, so a DISCL_FOREGROUND device stays acquired when the window loses focus,
	/// unlike DirectInput.
	/// </summary>
	public int SetCooperativeLevel(HWND__* hWindow, uint dwFlags)
	{
		Control pWindow = Control.FromHandle((IntPtr)hWindow);
		if(pWindow == null)
			return DInput.DIERR_INVALIDPARAM;
		Mouse.Bind(pWindow);
		return DInput.DI_OK;
	}

	public int SetProperty(int rguidProp, DIPROPHEADER* pdiph)
	{
		if(rguidProp != DInput.DIPROP_BUFFERSIZE || pdiph->dwSize != sizeof(DIPROPDWORD))
			return DInput.DIERR_INVALIDPARAM;
		Mouse.BufferSize = (int)((DIPROPDWORD*)pdiph)->dwData;
		return DInput.DI_OK;
	}

	public int Acquire()
	{
		Mouse.Acquired = true;
		return DInput.DI_OK;
	}

	public int Unacquire()
	{
		Mouse.Acquired = false;
		Mouse.Events.Clear();
		return DInput.DI_OK;
	}

	/// <summary>
	/// dwFlags is ignored, so DIGDD_PEEK still removes the events it returns.
	/// </summary>
	public int GetDeviceData(uint cbObjectData, DIDEVICEOBJECTDATA* rgdod, uint* pdwInOut, uint dwFlags)
	{
		DIMouse pMouse = Mouse;
		if(!pMouse.Acquired)
			return DInput.DIERR_NOTACQUIRED;
		if(cbObjectData != sizeof(DIDEVICEOBJECTDATA))
			return DInput.DIERR_INVALIDPARAM;
		uint n = 0;
		while(n < *pdwInOut && pMouse.Events.Count > 0)
			rgdod[n++] = pMouse.Events.Dequeue();
		*pdwInOut = n;
		bool bOverflow = pMouse.Overflow;
		pMouse.Overflow = false;
		return bOverflow ? DInput.DI_BUFFEROVERFLOW : DInput.DI_OK;
	}

	public uint Release()
	{
		fixed(IDirectInputDevice8* p = &this) Handles.Release(p);
		return 0;
	}
}

public static unsafe partial class Module
{
	public static int DirectInput8Create(HINSTANCE__* hInstance, uint dwVersion, void** ppvOut, void* pUnkOuter)
	{
		if(dwVersion != DInput.DIRECTINPUT_VERSION)
			return DInput.DIERR_INVALIDPARAM;
		*ppvOut = Handles.Add(new object());
		return DInput.DI_OK;
	}
}
