using System;
using System.Collections;

namespace ZENVOBEX
{
	namespace Engine
	{
		/// <summary>
		/// This class is a singleton and is used like a global engine class, it's also a resource group.
		/// </summary>
		partial class CResourceGroup : CResource
		{
			private static CResourceGroup	g_pInstance;
			private ArrayList				c_pResources;

			/// <summary>
			/// ArrayList accepts duplicates, so adding the same resource twice stores it twice.
			/// </summary>
			public void AddMe(CResource Resource)
			{
				c_pResources.Add(Resource);
			}

			public void RemoveMe(CResource Resource)
			{
				// Removes only the first matching entry; a missing entry is ignored.
				c_pResources.Remove(Resource);
			}

            public static void DestroyInstance()
            {
                // g_pInstance is not cleared, so Instance keeps returning the same object
                // afterwards.
                if(g_pInstance != null)
                    g_pInstance.Dispose();
            }

            /// <summary>
            /// Singleton member, returns the instance.
            /// </summary>
            public static CResourceGroup Instance
			{
				// Unlike the other singletons, this one is created on first access instead of
				// throwing.
				get
				{
					if(g_pInstance != null)
						return g_pInstance;
                    g_pInstance = new CResourceGroup();
					return g_pInstance;
				}
            }

            public new void Dispose()
            {
                GC.SuppressFinalize(this);
            }
        }
    }
}
