/*
 * Four-byte colour laid out in memory as blue, green, red, alpha.
 */
using System.Runtime.InteropServices;

namespace ZENVOBEX.Engine.JVertexFormats
{
	[StructLayout(LayoutKind.Sequential)]
	public struct RGBA
	{
		public byte b, g, r, a;
	};
}
