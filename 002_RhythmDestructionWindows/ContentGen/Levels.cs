namespace ContentGen
{
    static class Levels
    {
        public static void Write(string sourceDir, string outputDir)
        {
        }
    }
}
