/*
 * Wraps a Direct3D pixel shader assembled from a text file with D3DX. The shader pointer lives in
 * unmanaged memory that NOGC points to, so its address stays fixed for CreatePixelShader. Set
 * binds it for drawing, and Delete releases the shader and frees that memory.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ZENVOBEX.Engine.DirectX;

namespace ZENVOBEX.Engine.Resource
{
	unsafe class CPixelShader : CResource
	{
		protected void* NOGC;

		/// <summary>
		/// Assembles the shader in a file.
		/// </summary>
		public CPixelShader(CResourceGroup pParent, string pFile) : base(pParent)
		{
			// The slot is set to null first, so it holds no stray value if creation fails.
			NOGC = (void*)Marshal.AllocHGlobal(sizeof(IDirect3DPixelShader9*));
			*(IDirect3DPixelShader9**)NOGC = null;

			ID3DXBuffer* pCode;
			IntPtr pName = Marshal.StringToHGlobalAnsi(pFile);
			int iResult = Module.D3DXAssembleShaderFromFileA((sbyte*)pName, null, null, 0, &pCode, null);
			Marshal.FreeHGlobal(pName);
			// Any failed assembly throws FileNotFoundException naming the file, whatever the
			// cause.
			if (iResult < 0)
				throw new FileNotFoundException("Pixel shader could not be loaded.", pFile);
			iResult = CDirect3d.Instance.Device->CreatePixelShader((uint*)pCode->GetBufferPointer(), (IDirect3DPixelShader9**)NOGC);
			// The assembled code is released once the device has made the shader from it.
			pCode->Release();
			CDirect3d.Check(iResult, "CreatePixelShader");
		}

		public IDirect3DPixelShader9 * Shader
		{
			// Reads the slot as a 32-bit int, then converts it to the pointer type.
			get { return (IDirect3DPixelShader9*)(*(int*)NOGC); }
		}

		/// <summary>
		/// Sets the shader, or the fixed pipeline again with null.
		/// </summary>
		public static void Set(CPixelShader pShader)
		{
			CDirect3d.Check(CDirect3d.Instance.Device->SetPixelShader(pShader == null ? null : pShader.Shader), "SetPixelShader");
		}

		protected override void Delete()
		{
			Shader->Release();
			Marshal.FreeHGlobal((IntPtr)NOGC);
		}
	}
}
