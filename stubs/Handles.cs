// Stand-in plumbing: the interface pointers that the Direct3D, DirectInput and DirectSound
// stand-ins hand out are small handles (1, 2, 3, ...) into this table, never real addresses, so
// that the program's 32-bit reads of them keep their value. They are never dereferenced.
using System.Collections.Generic;

unsafe static class Handles
{
	static readonly List<object> s_pObjects = new List<object> { null };

	public static void* Add(object pObject)
	{
		s_pObjects.Add(pObject);
		return (void*)(s_pObjects.Count - 1);
	}

	public static T Get<T>(void* pHandle) where T : class
	{
		return s_pObjects[(int)pHandle] as T;
	}

	public static void Release(void* pHandle)
	{
		s_pObjects[(int)pHandle] = null;
	}
}
