using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace ContentGen
{
    /// <summary>
    /// Writes the level data and the sounds: levels.dat and the stage files .rd / _c.rd, encrypted from their
    /// plaintext sources (Levels/levels.dat.xml, Levels/&lt;f&gt;/&lt;f&gt;.rd.xml) as the game's readers require,
    /// and silent MP3s for the sound effects and for every song (.rda), as long as its level.
    /// </summary>
    static class Levels
    {
        // The keys the game holds: Crypto3DES.Key (levels.dat) and Helper.DecryptData (stage files).
        const string LevelListKey = "SECRET01";
        const string StageKey = "SECRET00";

        // A level ends 500 ms after its length; the song runs a little longer.
        const double SongExtraSeconds = 3;
        const double SoundSeconds = 0.5;

        // The sound effects as SoundEffectManager and Game1 load them (Content\Audio\...).
        static readonly string[] Sounds =
        {
            "Menu/friendOnline", "Menu/messageReceived", "Menu/confirmLevel", "Menu/optionChange",
            "Menu/confirmSelection", "Menu/cancelSelection", "Menu/medalUnlock", "Menu/audioOffset",
            "InGame/pickup", "InGame/playerDeath", "InGame/playerDeathGameOver", "InGame/playerJump",
            "InGame/useBoost", "InGame/warningSiren",
        };

        public static void Write(string sourceDir, string outputDir)
        {
            foreach (string sound in Sounds)
            {
                Mp3.WriteSilence(Path.Combine(outputDir, "Audio", sound + ".mp3"), SoundSeconds);
            }

            string sourceLevels = Path.Combine(sourceDir, "Levels");
            string outputLevels = Path.Combine(outputDir, "Levels");
            string levelList = File.ReadAllText(Path.Combine(sourceLevels, "levels.dat.xml"));
            Directory.CreateDirectory(outputLevels);
            File.WriteAllText(Path.Combine(outputLevels, "levels.dat"), EncryptLevelList(levelList));

            foreach (XElement level in XDocument.Parse(levelList).Descendants("Level"))
            {
                // Read by position, as LevelManager does: the 2nd attribute is the file, the 4th the length in seconds.
                XAttribute[] attributes = level.Attributes().ToArray();
                string file = attributes[1].Value;
                int length = int.Parse(attributes[3].Value);
                string folder = Path.Combine(outputLevels, file);
                Mp3.WriteSilence(Path.Combine(folder, file + ".rda"), length + SongExtraSeconds);
                foreach (string stage in new[] { file, file + "_c" })
                {
                    string source = Path.Combine(sourceLevels, file, stage + ".rd.xml");
                    File.WriteAllBytes(Path.Combine(folder, stage + ".rd"), EncryptStage(File.ReadAllText(source)));
                }
            }
        }

        /// <summary>
        /// The inverse of Crypto3DES.Decrypt3DES: UTF-8, DES-ECB with zero padding, Base64.
        /// </summary>
        static string EncryptLevelList(string text)
        {
            using (DES des = DES.Create())
            {
                des.Key = Encoding.UTF8.GetBytes(LevelListKey);
                des.Mode = CipherMode.ECB;
                des.Padding = PaddingMode.Zeros;
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        /// <summary>
        /// The inverse of Helper.DecryptData: UTF-8, DES-CBC with PKCS#7 padding, key = IV.
        /// </summary>
        static byte[] EncryptStage(string text)
        {
            using (DES des = DES.Create())
            {
                des.Key = Encoding.ASCII.GetBytes(StageKey);
                des.IV = Encoding.ASCII.GetBytes(StageKey);
                des.Mode = CipherMode.CBC;
                des.Padding = PaddingMode.PKCS7;
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                return des.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length);
            }
        }
    }
}
