using System;

namespace ZENVOBEX
{
	namespace Engine
	{
		/// <summary>
		/// Base resource object, the objects aware of the resource group and can be placed there.
		/// </summary>
        class CResource
        {
            /// <summary>
            /// Parent resource group
            /// </summary>
            protected CResourceGroup	c_pParent;

            /// <summary>
            /// Every resource made with this constructor registers itself in its parent group. A
            /// null parent throws before any registration happens.
            /// </summary>
            public CResource(CResourceGroup Parent)
            {
                c_pParent	= Parent;
                if(null == Parent)
                    throw new Exception("Resource created without parent.");
                c_pParent.AddMe(this);
            }

            /// <summary>
            /// For derived classes
            /// </summary>
            protected CResource()
            {
                c_pParent = null;
            }

            protected virtual void Delete()
            {
            }

            /// <summary>
            /// Frees the resource through Delete.
            /// </summary>
            public void Dispose()
            {
                Delete();
                // Taken out of its group, so that the group does not free it again.
                if(c_pParent != null)
                    c_pParent.RemoveMe(this);
                GC.SuppressFinalize(this);
            }
        }
    }
}
