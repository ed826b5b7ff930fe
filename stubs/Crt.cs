// Stand-in for the C++ runtime functions that C++/CLI code reaches through <Module>: the
// math.h functions the program calls, over System.Math.
public static partial class Module
{
	public static float acos(float x) { return (float)System.Math.Acos(x); }
	public static float atan(float x) { return (float)System.Math.Atan(x); }
	public static float sqrt(float x) { return (float)System.Math.Sqrt(x); }
}
