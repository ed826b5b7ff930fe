using System.Collections;

namespace ZENVOBEX
{
	namespace Engine
	{
		partial class CResourceGroup
		{
			/// <summary>
			/// The root group, which has no parent.
			/// </summary>
			private CResourceGroup()
			{
				c_pResources = new ArrayList();
			}

			public CResourceGroup(CResourceGroup pParent) : base(pParent)
			{
				c_pResources = new ArrayList();
			}

			/// <summary>
			/// Frees every resource of the group and takes the group out of its parent.
			/// </summary>
			public void Release()
			{
				base.Dispose();
			}

			/// <summary>
			/// Newest first; a resource may take itself out of the list as it is freed.
			/// </summary>
			protected override void Delete()
			{
				for(int n = c_pResources.Count - 1; n >= 0; n--)
					if(n < c_pResources.Count)
						((CResource)c_pResources[n]).Dispose();
				c_pResources.Clear();
			}
		}
	}
}
