namespace ContentGen
{
    static class Assets
    {
        public static void Write(string sourceDir, string outputDir)
        {
        }
    }
}
