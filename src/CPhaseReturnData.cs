using ZENVOBEX.Engine;

namespace ZENVOBEX
{
	namespace Engine
	{
		/// <summary>
		/// This class is returned by the phases to state where to go next or how to stay on this phase next time
		/// </summary>
		class CPhaseReturnData
		{
			/// <summary>
			/// The phase to continue with. Returning the current phase stays on it.
			/// </summary>
			public CGamePhase pNextPhase;

			public CPhaseReturnData(CGamePhase pPhase)
			{
				pNextPhase = pPhase;
			}
		}
	}
}
