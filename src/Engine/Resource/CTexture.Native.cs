/*
 * Wraps one Direct3D texture loaded from an image file. The constructor keeps the file name,
 * allocates an unmanaged __NOGC block for the texture pointer, has D3DX fill it, and then adds the
 * object to c_pTextures. Set binds that pointer to a stage, and Delete undoes the constructor in
 * reverse: it takes the object out of the list, releases the texture and frees the block. The
 * managed getTexture overload only marshals the name to ANSI for the sbyte* overload.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using ZENVOBEX.Engine.DirectX;

namespace ZENVOBEX.Engine.Resource
{
    partial class CTexture
    {
        /// <summary>
        /// Held in unmanaged memory, so &amp;NOGC-&gt;pTexture is an address that does not move and
        /// D3DX can write through it.
        /// </summary>
        internal unsafe struct __NOGC
        {
            public IDirect3DTexture9* pTexture;
        }

        /// <summary>
        /// Loads the image file; getTexture finds it again by its file name.
        /// </summary>
        public unsafe CTexture(CResourceGroup Parent, sbyte* File) : base(Parent)
        {
            c_pSourceFile = new String(File);
            NOGC = (__NOGC*)Marshal.AllocHGlobal(sizeof(__NOGC));
            if (Module.D3DXCreateTextureFromFileA(CDirect3d.Instance.Device, File, &NOGC->pTexture) < 0)
            {
                // On failure the block is freed and the object leaves its parent before the throw.
                Marshal.FreeHGlobal((IntPtr)NOGC);
                NOGC = null;
                Parent.RemoveMe(this);
                throw new FileNotFoundException("Texture could not be loaded.", c_pSourceFile);
            }
            c_pTextures.Add(this);
        }

        /// <summary>
        /// getTexture with a managed file name.
        /// </summary>
        public static unsafe CTexture getTexture(String File, CResourceGroup Parent)
        {
            IntPtr pFile = Marshal.StringToHGlobalAnsi(File);
            try
            {
                return getTexture((sbyte*)pFile, Parent);
            }
            finally
            {
                // The ANSI copy is freed even when the lookup throws.
                Marshal.FreeHGlobal(pFile);
            }
        }

        /// <summary>
        /// Sets the texture on a texture stage.
        /// </summary>
        public unsafe void Set(uint Stage)
        {
            CDirect3d.Check(CDirect3d.Instance.Device->SetTexture(Stage, NOGC->pTexture), "SetTexture");
        }

        protected override unsafe void Delete()
        {
            c_pTextures.Remove(this);
            NOGC->pTexture->Release();
            Marshal.FreeHGlobal((IntPtr)NOGC);
        }
    }
}
