using System;

namespace ContentGen
{
    /// <summary>
    /// ContentGen SOURCE_CONTENT_DIR OUTPUT_CONTENT_DIR: writes the placeholder assets and the level data.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: ContentGen SOURCE_CONTENT_DIR OUTPUT_CONTENT_DIR");
                return 2;
            }
            Assets.Write(args[0], args[1]);
            Levels.Write(args[0], args[1]);
            return 0;
        }
    }
}
