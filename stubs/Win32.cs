// Stand-in for the Win32 handle types. HWND__ and HINSTANCE__ are opaque: an HWND__* is the
// Handle of the game's Windows Forms window, an HINSTANCE__* the program's module handle.
public struct HWND__ { }
public struct HINSTANCE__ { }
