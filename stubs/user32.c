/* Stand-in for Windows' user32.dll, for the [DllImport("user32.dll")] in TableSetAskName: outside
   Windows there is no window tree to search, so no window is found at any point. */
typedef struct { int x; int y; } POINT;

void *WindowFromPoint(POINT point)
{
	(void) point;
	return 0;
}
