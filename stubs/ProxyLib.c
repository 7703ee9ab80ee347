/*
 * Plain stand-in for the maker's ProxyLib.dll (the RGA program's overlay-window proxy), which is
 * not to be had here. Mono finds it as libProxyLib.so on LD_LIBRARY_PATH. It moves no window:
 * it gives back the handle it was given, as the real call gives the updated handle.
 */
int RGAUpdatePosition(int nHandle, int nX, int nY, int nWidth, int nHeight)
{
	return nHandle;
}
