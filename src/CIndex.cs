/*
 * Wraps an index buffer; Buffer reads the IDirect3DIndexBuffer9 pointer stored at the start of the
 * NOGC block.
 */
using System;
using ZENVOBEX.Engine.DirectX;

namespace ZENVOBEX
{
	namespace Engine
	{
		namespace Resource
		{
			partial class CIndex : CResource
			{
				protected unsafe CIndex.__NOGC* NOGC;

				#region Accessors
				public unsafe IDirect3DIndexBuffer9* Buffer
				{
					get{return *(IDirect3DIndexBuffer9**)NOGC;}
				}
				#endregion

				public new void Dispose()
				{
					GC.SuppressFinalize(this);
				}
			}
		}
	}
}
