namespace RhythmDestruction_Windows.Source.Helper
{
#if WINDOWS

    struct BitmapInfo
    {
        public string strFilename;
        public int nX;
        public int nY;
    }

#endif
}
