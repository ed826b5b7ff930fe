using System.Windows.Forms;

using ZENVOBEX;
using ZENVOBEX.Engine.DirectX;

namespace ZENVOBEX
{
	namespace Engine
	{
		/// <summary>
		/// A gameclass derives from this one
		/// </summary>
		class CGamePhase
		{
			/// <summary>
			/// Called when a phase is activated, should be overridden with things that are supposed to be called in a game phase.
			/// </summary>
			public virtual void Load()
			{
			}

			public virtual void Restore()
			{
			}

			/// <summary>
			/// Main phase running loop, with timer difference.
			/// </summary>
			public virtual CPhaseReturnData Run(float fTimeDiff)
			{
				// The default phase only clears the screen to a fixed colour. It returns null
				// rather than naming a next phase.
				CDirect3d.Instance.RenderBlank(0x004B0082);
				return null;
			}

			/// <summary>
			/// Called when the phase is deactivated, should be overridden with things that are supposed to be called in a game phase.
			/// </summary>
			public virtual void Unload()
			{
			}
		}
	}
}
