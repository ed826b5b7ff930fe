// Stand-in for Direct3D 9 and the D3DX parts the program uses. It keeps the bytes of vertex and
// index buffers, checks calls as a real device does (a draw outside BeginScene/EndScene or past the
// end of the bound buffers, a second Lock, an Unlock without Lock), records the draw calls of each
// presented frame, and on Present fills the window with the frame's clear colour: it draws
// nothing else. The device is lost while its window is minimised or hidden (without a window
// manager, as under Xvfb, a window cannot be minimised), reports D3DERR_DEVICENOTRESET once the
// window is back, and Reset then clears the contents of D3DPOOL_DEFAULT buffers.
// Setting the environment variable D3D_FRAME_LOG to a file name writes each presented frame's
// record to that file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>Constants of d3d9.h and d3dx9.h that the program uses.</summary>
public static class D3D9
{
	public const uint D3D_SDK_VERSION = 32;
	public const int D3D_OK = 0;
	public const int D3DERR_INVALIDCALL = unchecked((int)0x8876086C);
	public const int D3DERR_DEVICELOST = unchecked((int)0x88760868);
	public const int D3DERR_DEVICENOTRESET = unchecked((int)0x88760869);
	public const int D3DXERR_INVALIDDATA = unchecked((int)0x88760B59);
	public const uint D3DADAPTER_DEFAULT = 0;
	public const int D3DDEVTYPE_HAL = 1;
	public const uint D3DCREATE_SOFTWARE_VERTEXPROCESSING = 0x20;
	public const int D3DFMT_UNKNOWN = 0, D3DFMT_D16 = 80, D3DFMT_INDEX16 = 101;
	public const int D3DSWAPEFFECT_DISCARD = 1;
	public const int D3DPOOL_DEFAULT = 0, D3DPOOL_MANAGED = 1;
	public const uint D3DUSAGE_WRITEONLY = 0x8, D3DUSAGE_DYNAMIC = 0x200;
	public const uint D3DCLEAR_TARGET = 1, D3DCLEAR_ZBUFFER = 2;
	public const uint D3DFVF_XYZ = 0x002, D3DFVF_DIFFUSE = 0x040, D3DFVF_TEX1 = 0x100;
	public const int D3DPT_POINTLIST = 1, D3DPT_LINELIST = 2, D3DPT_LINESTRIP = 3, D3DPT_TRIANGLELIST = 4;
	public const int D3DTS_VIEW = 2, D3DTS_PROJECTION = 3, D3DTS_WORLD = 256;
	public const int D3DRS_ZENABLE = 7, D3DRS_SRCBLEND = 19, D3DRS_DESTBLEND = 20, D3DRS_CULLMODE = 22, D3DRS_ALPHABLENDENABLE = 27, D3DRS_LIGHTING = 137;
	public const uint D3DBLEND_SRCALPHA = 5, D3DBLEND_INVSRCALPHA = 6, D3DCULL_NONE = 1;
	public const int D3DTSS_COLOROP = 1, D3DTSS_ALPHAOP = 4;
	public const uint D3DTOP_MODULATE = 4;
}

public struct D3DXMATRIX
{
	public float _11, _12, _13, _14, _21, _22, _23, _24, _31, _32, _33, _34, _41, _42, _43, _44;
}

[StructLayout(LayoutKind.Sequential)]
public unsafe struct D3DPRESENT_PARAMETERS
{
	public uint BackBufferWidth, BackBufferHeight;
	public int BackBufferFormat;
	public uint BackBufferCount;
	public int SwapEffect;
	public HWND__* hDeviceWindow;
	public int Windowed, EnableAutoDepthStencil, AutoDepthStencilFormat;
}

/// <summary>One draw call of a presented frame, as the stand-in records it.</summary>
public class D3DDRAW
{
	public bool Indexed;
	public int PrimitiveType, StartVertex, PrimitiveCount;
	public string Texture;
	public D3DXMATRIX World;

	public override string ToString()
	{
		return (Indexed ? "DrawIndexedPrimitive" : "DrawPrimitive") + " type " + PrimitiveType + " from " + StartVertex + " count " + PrimitiveCount
			+ " texture " + (Texture ?? "-") + " at " + World._41 + " " + World._42 + " " + World._43;
	}
}

public unsafe struct IDirect3D9
{
	public int CreateDevice(uint Adapter, int DeviceType, HWND__* hFocusWindow, uint BehaviorFlags, D3DPRESENT_PARAMETERS* pParameters, IDirect3DDevice9** ppDevice)
	{
		Control pWindow = Control.FromHandle((IntPtr)pParameters->hDeviceWindow);
		// A zero back-buffer size fails here, whereas windowed Direct3D 9 takes the size from the
		// window's client area. The adapter, device type, focus window and behaviour flags are
		// ignored.
		if(pWindow == null || pParameters->BackBufferWidth == 0 || pParameters->BackBufferHeight == 0)
			return D3D9.D3DERR_INVALIDCALL;
		*ppDevice = (IDirect3DDevice9*)Handles.Add(new D3DDevice(pWindow));
		return D3D9.D3D_OK;
	}

	/// <summary>
	/// In these stubs Release frees the object at once and returns 0, whereas COM counts references
	/// and returns the count that is left.
	/// </summary>
	public uint Release()
	{
		fixed(IDirect3D9* p = &this) Handles.Release(p);
		return 0;
	}
}

class D3DDevice
{
	public static readonly string FrameLog = Environment.GetEnvironmentVariable("D3D_FRAME_LOG");
	public Control Window;
	public bool Lost, InScene;
	public uint ClearColour;
	public List<D3DDRAW> Frame = new List<D3DDRAW>(), LastFrame = new List<D3DDRAW>();
	public Dictionary<int, D3DXMATRIX> Transforms = new Dictionary<int, D3DXMATRIX>();
	public D3DBuffer Stream, Indices;
	public uint Stride;
	public D3DTexture Texture;
	public List<D3DBuffer> Buffers = new List<D3DBuffer>();

	public D3DDevice(Control pWindow)
	{
		Window = pWindow;
	}

	public bool Minimised
	{
		get { Form pForm = Window as Form; return !Window.Visible || (pForm != null && pForm.WindowState == FormWindowState.Minimized); }
	}

	public static int VertexCount(int iType, uint iCount)
	{
		switch(iType)
		{
			case D3D9.D3DPT_POINTLIST: return (int)iCount;
			case D3D9.D3DPT_LINELIST: return (int)iCount * 2;
			case D3D9.D3DPT_LINESTRIP: return (int)iCount + 1;
			case D3D9.D3DPT_TRIANGLELIST: return (int)iCount * 3;
			default: return (int)iCount + 2; // strips and fans
		}
	}

	public int Record(bool bIndexed, int iType, uint iStart, uint iCount)
	{
		D3DXMATRIX mWorld;
		Transforms.TryGetValue(D3D9.D3DTS_WORLD, out mWorld);
		Frame.Add(new D3DDRAW { Indexed = bIndexed, PrimitiveType = iType, StartVertex = (int)iStart, PrimitiveCount = (int)iCount, Texture = Texture == null ? null : Texture.File, World = mWorld });
		return D3D9.D3D_OK;
	}
}

public unsafe struct IDirect3DDevice9
{
	D3DDevice Device
	{
		get { fixed(IDirect3DDevice9* p = &this) return Handles.Get<D3DDevice>(p); }
	}

	/// <summary>Not part of Direct3D: the draw calls of the last presented frame.</summary>
	public List<D3DDRAW> LastFrame
	{
		get { return Device.LastFrame; }
	}

	public int TestCooperativeLevel()
	{
		D3DDevice pDevice = Device;
		if(pDevice.Minimised)
			pDevice.Lost = true;
		if(!pDevice.Lost)
			return D3D9.D3D_OK;
		return pDevice.Minimised ? D3D9.D3DERR_DEVICELOST : D3D9.D3DERR_DEVICENOTRESET;
	}

	/// <summary>
	/// Default-pool buffers survive Reset here with their bytes zeroed, whereas Direct3D 9 fails
	/// Reset while any D3DPOOL_DEFAULT resource is still held. The new parameters are ignored.
	/// </summary>
	public int Reset(D3DPRESENT_PARAMETERS* pParameters)
	{
		D3DDevice pDevice = Device;
		if(pDevice.Minimised || pDevice.InScene)
			return D3D9.D3DERR_INVALIDCALL;
		foreach(D3DBuffer pBuffer in pDevice.Buffers)
			if(pBuffer.Pool == D3D9.D3DPOOL_DEFAULT)
				for(int n = 0; n < pBuffer.Length; n++)
					pBuffer.Data[n] = 0;
		pDevice.Lost = false;
		return D3D9.D3D_OK;
	}

	public int Clear(uint Count, void* pRects, uint Flags, uint Colour, float Z, uint Stencil)
	{
		if((Flags & D3D9.D3DCLEAR_TARGET) != 0)
			Device.ClearColour = Colour;
		return D3D9.D3D_OK;
	}

	public int BeginScene()
	{
		D3DDevice pDevice = Device;
		if(pDevice.InScene)
			return D3D9.D3DERR_INVALIDCALL;
		pDevice.InScene = true;
		return D3D9.D3D_OK;
	}

	public int EndScene()
	{
		D3DDevice pDevice = Device;
		if(!pDevice.InScene)
			return D3D9.D3DERR_INVALIDCALL;
		pDevice.InScene = false;
		return D3D9.D3D_OK;
	}

	public int Present(void* pSourceRect, void* pDestRect, HWND__* hDestWindow, void* pDirtyRegion)
	{
		D3DDevice pDevice = Device;
		if(pDevice.InScene)
			return D3D9.D3DERR_INVALIDCALL;
		if(pDevice.Minimised)
			pDevice.Lost = true;
		if(pDevice.Lost)
			return D3D9.D3DERR_DEVICELOST;
		pDevice.LastFrame = pDevice.Frame;
		pDevice.Frame = new List<D3DDRAW>();
		using(System.Drawing.Graphics pGraphics = pDevice.Window.CreateGraphics())
			pGraphics.Clear(System.Drawing.Color.FromArgb((int)(pDevice.ClearColour | 0xFF000000)));
		if(!string.IsNullOrEmpty(D3DDevice.FrameLog))
			File.WriteAllLines(D3DDevice.FrameLog, pDevice.LastFrame.ConvertAll(d => d.ToString()));
		return D3D9.D3D_OK;
	}

	public int SetTransform(int State, D3DXMATRIX* pMatrix)
	{
		Device.Transforms[State] = *pMatrix;
		return D3D9.D3D_OK;
	}

	/// <summary>
	/// Render states are dropped, so blending, culling, depth and lighting change nothing that is
	/// recorded.
	/// </summary>
	public int SetRenderState(int State, uint Value)
	{
		return D3D9.D3D_OK;
	}

	public int SetTextureStageState(uint Stage, int Type, uint Value)
	{
		return Stage < 8 ? D3D9.D3D_OK : D3D9.D3DERR_INVALIDCALL;
	}

	public int SetTexture(uint Stage, IDirect3DTexture9* pTexture)
	{
		if(Stage >= 8)
			return D3D9.D3DERR_INVALIDCALL;
		// Only stage 0 is kept, so a draw records no texture bound on any other stage.
		if(Stage == 0)
			Device.Texture = pTexture == null ? null : Handles.Get<D3DTexture>(pTexture);
		return D3D9.D3D_OK;
	}

	public int SetPixelShader(IDirect3DPixelShader9* pShader)
	{
		return D3D9.D3D_OK;
	}

	/// <summary>
	/// The FVF is not kept, and nothing checks it against the stride given to SetStreamSource.
	/// </summary>
	public int SetFVF(uint FVF)
	{
		return D3D9.D3D_OK;
	}

	/// <summary>
	/// The stream number and OffsetInBytes are ignored, and the draw bounds checks measure from the
	/// buffer's start.
	/// </summary>
	public int SetStreamSource(uint StreamNumber, IDirect3DVertexBuffer9* pStreamData, uint OffsetInBytes, uint Stride)
	{
		D3DDevice pDevice = Device;
		pDevice.Stream = pStreamData == null ? null : Handles.Get<D3DBuffer>(pStreamData);
		pDevice.Stride = Stride;
		return D3D9.D3D_OK;
	}

	public int SetIndices(IDirect3DIndexBuffer9* pIndexData)
	{
		Device.Indices = pIndexData == null ? null : Handles.Get<D3DBuffer>(pIndexData);
		return D3D9.D3D_OK;
	}

	public int DrawPrimitive(int PrimitiveType, uint StartVertex, uint PrimitiveCount)
	{
		D3DDevice pDevice = Device;
		if(!pDevice.InScene || pDevice.Stream == null || PrimitiveCount == 0 || pDevice.Stride == 0
			|| (StartVertex + D3DDevice.VertexCount(PrimitiveType, PrimitiveCount)) * pDevice.Stride > pDevice.Stream.Length)
			return D3D9.D3DERR_INVALIDCALL;
		return pDevice.Record(false, PrimitiveType, StartVertex, PrimitiveCount);
	}

	public int DrawIndexedPrimitive(int PrimitiveType, int BaseVertexIndex, uint MinVertexIndex, uint NumVertices, uint StartIndex, uint PrimitiveCount)
	{
		D3DDevice pDevice = Device;
		if(!pDevice.InScene || pDevice.Stream == null || pDevice.Indices == null || PrimitiveCount == 0 || pDevice.Stride == 0
			|| (StartIndex + D3DDevice.VertexCount(PrimitiveType, PrimitiveCount)) * 2 > pDevice.Indices.Length
			|| (BaseVertexIndex + MinVertexIndex + NumVertices) * pDevice.Stride > pDevice.Stream.Length)
			return D3D9.D3DERR_INVALIDCALL;
		return pDevice.Record(true, PrimitiveType, StartIndex, PrimitiveCount);
	}

	/// <summary>
	/// Usage is ignored, so a D3DUSAGE_WRITEONLY buffer can still be read back through Lock.
	/// </summary>
	public int CreateVertexBuffer(uint Length, uint Usage, uint FVF, int Pool, IDirect3DVertexBuffer9** ppVertexBuffer, void* pSharedHandle)
	{
		return CreateBuffer(Length, Pool, (void**)ppVertexBuffer);
	}

	public int CreateIndexBuffer(uint Length, uint Usage, int Format, int Pool, IDirect3DIndexBuffer9** ppIndexBuffer, void* pSharedHandle)
	{
		// Only 16-bit indices are accepted, whereas Direct3D 9 also creates D3DFMT_INDEX32 buffers
		// on devices that support them.
		return Format == D3D9.D3DFMT_INDEX16 ? CreateBuffer(Length, Pool, (void**)ppIndexBuffer) : D3D9.D3DERR_INVALIDCALL;
	}

	int CreateBuffer(uint Length, int Pool, void** ppBuffer)
	{
		if(Length == 0)
			return D3D9.D3DERR_INVALIDCALL;
		D3DBuffer pBuffer = new D3DBuffer { Length = Length, Pool = Pool, Data = (byte*)Marshal.AllocHGlobal((int)Length), Device = Device };
		for(int n = 0; n < Length; n++)
			pBuffer.Data[n] = 0;
		Device.Buffers.Add(pBuffer);
		*ppBuffer = Handles.Add(pBuffer);
		return D3D9.D3D_OK;
	}

	/// <summary>
	/// The shader code is not read or validated, and any non-null pointer gives a shader.
	/// </summary>
	public int CreatePixelShader(uint* pFunction, IDirect3DPixelShader9** ppShader)
	{
		if(pFunction == null)
			return D3D9.D3DERR_INVALIDCALL;
		*ppShader = (IDirect3DPixelShader9*)Handles.Add(new object());
		return D3D9.D3D_OK;
	}

	public uint Release()
	{
		fixed(IDirect3DDevice9* p = &this) Handles.Release(p);
		return 0;
	}
}

unsafe class D3DBuffer
{
	public uint Length;
	public int Pool;
	public byte* Data;
	public bool Locked;
	public D3DDevice Device;

	public int Lock(uint OffsetToLock, uint SizeToLock, void** ppData)
	{
		if(Locked || OffsetToLock + SizeToLock > Length)
			return D3D9.D3DERR_INVALIDCALL;
		Locked = true;
		*ppData = Data + OffsetToLock;
		return D3D9.D3D_OK;
	}

	public int Unlock()
	{
		if(!Locked)
			return D3D9.D3DERR_INVALIDCALL;
		Locked = false;
		return D3D9.D3D_OK;
	}

	public void Release(void* pHandle)
	{
		Device.Buffers.Remove(this);
		Marshal.FreeHGlobal((IntPtr)Data);
		Handles.Release(pHandle);
	}
}

public unsafe struct IDirect3DVertexBuffer9
{
	/// <summary>
	/// Lock flags are dropped, so D3DLOCK_DISCARD keeps the buffer's old bytes.
	/// </summary>
	public int Lock(uint OffsetToLock, uint SizeToLock, void** ppData, uint Flags)
	{
		fixed(IDirect3DVertexBuffer9* p = &this) return Handles.Get<D3DBuffer>(p).Lock(OffsetToLock, SizeToLock, ppData);
	}

	public int Unlock()
	{
		fixed(IDirect3DVertexBuffer9* p = &this) return Handles.Get<D3DBuffer>(p).Unlock();
	}

	public uint Release()
	{
		fixed(IDirect3DVertexBuffer9* p = &this) Handles.Get<D3DBuffer>(p).Release(p);
		return 0;
	}
}

public unsafe struct IDirect3DIndexBuffer9
{
	public int Lock(uint OffsetToLock, uint SizeToLock, void** ppData, uint Flags)
	{
		fixed(IDirect3DIndexBuffer9* p = &this) return Handles.Get<D3DBuffer>(p).Lock(OffsetToLock, SizeToLock, ppData);
	}

	public int Unlock()
	{
		fixed(IDirect3DIndexBuffer9* p = &this) return Handles.Get<D3DBuffer>(p).Unlock();
	}

	public uint Release()
	{
		fixed(IDirect3DIndexBuffer9* p = &this) Handles.Get<D3DBuffer>(p).Release(p);
		return 0;
	}
}

class D3DTexture
{
	public string File;
	public int Width, Height;
}

public unsafe struct IDirect3DTexture9
{
	public uint Release()
	{
		fixed(IDirect3DTexture9* p = &this) Handles.Release(p);
		return 0;
	}
}

public unsafe struct IDirect3DPixelShader9
{
	public uint Release()
	{
		fixed(IDirect3DPixelShader9* p = &this) Handles.Release(p);
		return 0;
	}
}

public struct IDirect3DVertexShader9 { }
public struct IDirect3DVertexDeclaration9 { }
public struct ID3DXConstantTable { }

public unsafe struct ID3DXBuffer
{
	public void* GetBufferPointer()
	{
		fixed(ID3DXBuffer* p = &this) return (void*)Handles.Get<D3DXBufferData>(p).Data;
	}

	public uint Release()
	{
		fixed(ID3DXBuffer* p = &this)
		{
			Marshal.FreeHGlobal(Handles.Get<D3DXBufferData>(p).Data);
			Handles.Release(p);
		}
		return 0;
	}
}

class D3DXBufferData
{
	public IntPtr Data;
}

public static unsafe partial class Module
{
	public static IDirect3D9* Direct3DCreate9(uint SDKVersion)
	{
		return SDKVersion == D3D9.D3D_SDK_VERSION ? (IDirect3D9*)Handles.Add(new object()) : null;
	}

	/// <summary>Loads an image file; a missing or unreadable file fails.</summary>
	public static int D3DXCreateTextureFromFileA(IDirect3DDevice9* pDevice, sbyte* pSrcFile, IDirect3DTexture9** ppTexture)
	{
		string pFile = new string(pSrcFile);
		try
		{
			using(System.Drawing.Image pImage = System.Drawing.Image.FromFile(pFile))
				*ppTexture = (IDirect3DTexture9*)Handles.Add(new D3DTexture { File = pFile, Width = pImage.Width, Height = pImage.Height });
			return D3D9.D3D_OK;
		}
		catch(Exception)
		{
			return D3D9.D3DXERR_INVALIDDATA;
		}
	}

	/// <summary>Reads a shader's source file into a buffer; it is not assembled.</summary>
	public static int D3DXAssembleShaderFromFileA(sbyte* pSrcFile, void* pDefines, void* pInclude, uint Flags, ID3DXBuffer** ppShader, ID3DXBuffer** ppErrorMsgs)
	{
		byte[] pSource;
		try { pSource = File.ReadAllBytes(new string(pSrcFile)); }
		catch(Exception) { return D3D9.D3DXERR_INVALIDDATA; }
		if(pSource.Length == 0)
			return D3D9.D3DXERR_INVALIDDATA;
		IntPtr pData = Marshal.AllocHGlobal(pSource.Length);
		Marshal.Copy(pSource, 0, pData, pSource.Length);
		*ppShader = (ID3DXBuffer*)Handles.Add(new D3DXBufferData { Data = pData });
		return D3D9.D3D_OK;
	}

	public static D3DXMATRIX* D3DXMatrixIdentity(D3DXMATRIX* pOut)
	{
		*pOut = new D3DXMATRIX { _11 = 1, _22 = 1, _33 = 1, _44 = 1 };
		return pOut;
	}

	public static D3DXMATRIX* D3DXMatrixTranslation(D3DXMATRIX* pOut, float x, float y, float z)
	{
		*pOut = new D3DXMATRIX { _11 = 1, _22 = 1, _33 = 1, _44 = 1, _41 = x, _42 = y, _43 = z };
		return pOut;
	}

	public static D3DXMATRIX* D3DXMatrixScaling(D3DXMATRIX* pOut, float sx, float sy, float sz)
	{
		*pOut = new D3DXMATRIX { _11 = sx, _22 = sy, _33 = sz, _44 = 1 };
		return pOut;
	}

	public static D3DXMATRIX* D3DXMatrixRotationZ(D3DXMATRIX* pOut, float Angle)
	{
		float c = (float)Math.Cos(Angle), s = (float)Math.Sin(Angle);
		*pOut = new D3DXMATRIX { _11 = c, _12 = s, _21 = -s, _22 = c, _33 = 1, _44 = 1 };
		return pOut;
	}

	public static D3DXMATRIX* D3DXMatrixMultiply(D3DXMATRIX* pOut, D3DXMATRIX* pM1, D3DXMATRIX* pM2)
	{
		float* a = (float*)pM1, b = (float*)pM2;
		D3DXMATRIX r;
		float* o = (float*)&r;
		for(int i = 0; i < 4; i++)
			for(int j = 0; j < 4; j++)
				o[i * 4 + j] = a[i * 4] * b[j] + a[i * 4 + 1] * b[4 + j] + a[i * 4 + 2] * b[8 + j] + a[i * 4 + 3] * b[12 + j];
		*pOut = r;
		return pOut;
	}

	public static D3DXMATRIX* D3DXMatrixPerspectiveFovLH(D3DXMATRIX* pOut, float fovy, float Aspect, float zn, float zf)
	{
		float y = 1f / (float)Math.Tan(fovy / 2);
		*pOut = new D3DXMATRIX { _11 = y / Aspect, _22 = y, _33 = zf / (zf - zn), _34 = 1, _43 = -zn * zf / (zf - zn) };
		return pOut;
	}

	public static D3DXMATRIX* D3DXMatrixOrthoLH(D3DXMATRIX* pOut, float w, float h, float zn, float zf)
	{
		*pOut = new D3DXMATRIX { _11 = 2 / w, _22 = 2 / h, _33 = 1 / (zf - zn), _43 = zn / (zn - zf), _44 = 1 };
		return pOut;
	}
}
