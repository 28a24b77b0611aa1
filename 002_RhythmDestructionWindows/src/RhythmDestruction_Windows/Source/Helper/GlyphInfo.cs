namespace RhythmDestruction_Windows.Source.Helper
{
#if WINDOWS

    struct GlyphInfo
    {
        public int nBitmapID;
        public int nOriginX;
        public int nOriginY;
        public int nWidth;
        public int nHeight;
        public int nAdvanceWidth;
        public int nLeftSideBearing;
    }

#endif
}
