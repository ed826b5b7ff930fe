// Stand-in for DirectSound 8: a device for a window and secondary buffers that keep the PCM bytes
// written into them. Nothing is heard. Play starts a buffer once or looping; a buffer played once
// reports itself stopped after its length in time (its bytes over the format's bytes per second).
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>Constants of dsound.h that the program uses.</summary>
public static class DSound
{
	public const int DS_OK = 0;
	public const int DSERR_INVALIDPARAM = unchecked((int)0x80070057);
	public const int DSERR_INVALIDCALL = unchecked((int)0x88780032);
	public const uint DSSCL_NORMAL = 1;
	public const uint DSBPLAY_LOOPING = 1;
	public const uint DSBSTATUS_PLAYING = 1, DSBSTATUS_LOOPING = 4;
	public const ushort WAVE_FORMAT_PCM = 1;
}

[StructLayout(LayoutKind.Sequential, Pack = 2)]
public struct WAVEFORMATEX
{
	public ushort wFormatTag, nChannels;
	public uint nSamplesPerSec, nAvgBytesPerSec;
	public ushort nBlockAlign, wBitsPerSample, cbSize;
}

public unsafe struct DSBUFFERDESC
{
	public uint dwSize, dwFlags, dwBufferBytes, dwReserved;
	public WAVEFORMATEX* lpwfxFormat;
}

public unsafe struct IDirectSound8
{
	public int SetCooperativeLevel(HWND__* hWindow, uint dwLevel)
	{
		return Control.FromHandle((IntPtr)hWindow) == null ? DSound.DSERR_INVALIDPARAM : DSound.DS_OK;
	}

	public int CreateSoundBuffer(DSBUFFERDESC* pcDSBufferDesc, IDirectSoundBuffer8** ppDSBuffer, void* pUnkOuter)
	{
		WAVEFORMATEX* pFormat = pcDSBufferDesc->lpwfxFormat;
		if(pFormat == null || pFormat->wFormatTag != DSound.WAVE_FORMAT_PCM || pFormat->nAvgBytesPerSec == 0 || pcDSBufferDesc->dwBufferBytes == 0)
			return DSound.DSERR_INVALIDPARAM;
		*ppDSBuffer = (IDirectSoundBuffer8*)Handles.Add(new DSBuffer
		{
			Data = new byte[pcDSBufferDesc->dwBufferBytes],
			Length = TimeSpan.FromSeconds((double)pcDSBufferDesc->dwBufferBytes / pFormat->nAvgBytesPerSec)
		});
		return DSound.DS_OK;
	}

	public uint Release()
	{
		fixed(IDirectSound8* p = &this) Handles.Release(p);
		return 0;
	}
}

class DSBuffer
{
	public byte[] Data;
	public IntPtr Locked;
	public uint LockOffset;
	public TimeSpan Length;
	public Stopwatch Played;
	public bool Looping;
}

public unsafe struct IDirectSoundBuffer8
{
	DSBuffer Buffer
	{
		get { fixed(IDirectSoundBuffer8* p = &this) return Handles.Get<DSBuffer>(p); }
	}

	/// <summary>Locks dwBytes from dwOffset on; the second region is always empty.</summary>
	public int Lock(uint dwOffset, uint dwBytes, void** ppvAudioPtr1, uint* pdwAudioBytes1, void** ppvAudioPtr2, uint* pdwAudioBytes2, uint dwFlags)
	{
		DSBuffer pBuffer = Buffer;
		if(pBuffer.Locked != IntPtr.Zero || dwOffset + dwBytes > pBuffer.Data.Length)
			return DSound.DSERR_INVALIDCALL;
		pBuffer.Locked = Marshal.AllocHGlobal((int)dwBytes);
		*ppvAudioPtr1 = (void*)pBuffer.Locked;
		*pdwAudioBytes1 = dwBytes;
		if(ppvAudioPtr2 != null)
			*ppvAudioPtr2 = null;
		if(pdwAudioBytes2 != null)
			*pdwAudioBytes2 = 0;
		pBuffer.LockOffset = dwOffset;
		Marshal.Copy(pBuffer.Data, (int)dwOffset, pBuffer.Locked, (int)dwBytes);
		return DSound.DS_OK;
	}

	public int Unlock(void* pvAudioPtr1, uint dwAudioBytes1, void* pvAudioPtr2, uint dwAudioBytes2)
	{
		DSBuffer pBuffer = Buffer;
		if(pBuffer.Locked == IntPtr.Zero || (IntPtr)pvAudioPtr1 != pBuffer.Locked)
			return DSound.DSERR_INVALIDCALL;
		Marshal.Copy(pBuffer.Locked, pBuffer.Data, (int)pBuffer.LockOffset, (int)dwAudioBytes1);
		Marshal.FreeHGlobal(pBuffer.Locked);
		pBuffer.Locked = IntPtr.Zero;
		return DSound.DS_OK;
	}

	/// <summary>
	/// Each call restarts the length clock from zero, whereas DirectSound resumes from the play
	/// cursor, which Stop leaves in place.
	/// </summary>
	public int Play(uint dwReserved1, uint dwPriority, uint dwFlags)
	{
		DSBuffer pBuffer = Buffer;
		pBuffer.Looping = (dwFlags & DSound.DSBPLAY_LOOPING) != 0;
		pBuffer.Played = Stopwatch.StartNew();
		return DSound.DS_OK;
	}

	public int Stop()
	{
		Buffer.Played = null;
		return DSound.DS_OK;
	}

	public int GetStatus(uint* pdwStatus)
	{
		DSBuffer pBuffer = Buffer;
		if(pBuffer.Played != null && !pBuffer.Looping && pBuffer.Played.Elapsed >= pBuffer.Length)
			pBuffer.Played = null;
		*pdwStatus = pBuffer.Played == null ? 0 : DSound.DSBSTATUS_PLAYING | (pBuffer.Looping ? DSound.DSBSTATUS_LOOPING : 0);
		return DSound.DS_OK;
	}

	public uint Release()
	{
		fixed(IDirectSoundBuffer8* p = &this) Handles.Release(p);
		return 0;
	}
}

public static unsafe partial class Module
{
	public static int DirectSoundCreate8(Guid* pcGuidDevice, IDirectSound8** ppDS8, void* pUnkOuter)
	{
		*ppDS8 = (IDirectSound8*)Handles.Add(new object());
		return DSound.DS_OK;
	}
}
