using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Graphics;
using System.Security.Cryptography;
using System.IO;

namespace RhythmDestruction_Windows.Source.Helper
{
    /// <summary>
    /// Only static members are exposed, and the private constructor blocks instances.
    /// </summary>
    public sealed class Helper
    {
        // Static constructor
        static Helper()
        {
            // A single Random is shared by every caller. System.Random is not thread-safe, so use
            // it from one thread.
            random = new Random();
        }

        // Properties
        private static Random random;

        /// <summary>
        /// Retrieves a value between the minimum and maximum values
        /// </summary>
        /// <param name="min">The minimum value</param>
        /// <param name="max">The maximum value</param>
        /// <returns>A float</returns>
        public static float RandomBetween(float min, float max)
        {
            // The result lies in [min, max). For example, min 2 and max 5 gives 2 + r × 3, from 2
            // up to just under 5. Swapped bounds still give values between the two.
            return min + (float)random.NextDouble() * (max - min);
        }

        private Helper() // dummy constructor to prevent instanciation of class
        {
        }

        /// <summary>
        /// Retrieves the random variable.
        /// </summary>
        /// <value>The random.</value>
        public static Random Random
        {
            get { return random; }
        }
        public static float DotProduct(Vector2 v1, Vector2 v2)
        {
            //Precondition: both vectors should be the same size and they
            //should be orthogonal to z (either x or y are 0);
            //Returns: float
            //Usage example: float answer = Helper.DotProduct(vector1, vector2);
            //Calculates the dot product, a float value.

            return (v1.X * v2.X + v1.Y * v2.Y);
        }

        /// <summary>
        /// Creates a greyscale version of the given sprite
        /// </summary>
        /// <param name="graphic">The sprite to make grayscale</param>
        /// <returns></returns>
        public static Sprite MakeGrayscale(Sprite graphic)
        {
            Sprite spr = new Sprite();
            spr.SetTexture(MakeGrayscaleTexture2D(graphic.GetTexture()));

            return spr;
        }

        /// <summary>
        /// Creates a greyscale version of the given 2D texture
        /// </summary>
        /// <param name="texture">The texture that we want to grayscale</param>
        /// <returns></returns>
        public static Texture2D MakeGrayscaleTexture2D(Texture2D texture)
        {
            // GetData needs an array sized Width × Height for a Color-format texture.
            Color[] arr = new Color[texture.Width * texture.Height];
            texture.GetData(arr);

            for (int i = 0; i < (texture.Width * texture.Height); i++)
            {
                // The weights add up to 0.41, and the cast truncates. White (255,255,255)
                // therefore becomes 104.
                byte grayColor = (byte)(arr[i].R * .09f + arr[i].G * .28f + arr[i].B * .04f);

                arr[i].R = grayColor;
                arr[i].G = grayColor;
                arr[i].B = grayColor;
            }


            // The new texture is created on Program.game's device. Alpha is carried over
            // unchanged.
            Texture2D t = new Texture2D(Program.game.GraphicsDevice, texture.Width, texture.Height);
            t.SetData(arr);
            return t;
        }

        /// <summary>
        /// Smooths a bounds
        /// </summary>
        /// <param name="start">The start bound</param>
        /// <param name="end">The end bound</param>
        /// <param name="amount">The amount to smooth</param>
        /// <returns></returns>
        public static float Smooth(float start, float end, float amount)
        {
            // Amount is clamped to [0,1] and then eased by 3a² - 2a³. For example, Smooth(0, 10,
            // 0.25) gives 10 × 0.15625 = 1.5625.
            amount = amount > 1.0f ? 1.0f : amount;
            amount = amount < 0.0f ? 0.0f : amount;
            amount = amount * amount * (3 - 2 * amount);
            return start + (end - start) * amount;
        }

        /// <summary>
        /// Calculates the distance from a line to a vector2
        /// </summary>
        /// <param name="A">The starting position</param>
        /// <param name="B">The end position</param>
        /// <param name="p">The origin point</param>
        /// <returns></returns>
        public static float DistanceLineSegmentToPoint(Vector2 A, Vector2 B, Vector2 p)
        {
            // For a zero-length segment v stays zero, so t is 0, P is A, and the result is the
            // distance to A.
            Vector2 v = B - A;
            if (v != Vector2.Zero)
            {
                v.Normalize();
            }

            // t is how far p projects along the line, measured from A in world units.
            float t = Vector2.Dot(p, v) - Vector2.Dot(A, v);

            Vector2 P;

            // Projections outside the segment clamp to the nearest endpoint. For example, A (0,0),
            // B (10,0) and p (15,3) give t = 15, so P is B and the distance is about 5.83.
            if (t < 0)
            {
                P = A;
            }
            else if (t > Vector2.Distance(A, B))
            {
                P = B;
            }
            else
            {
                P = A + t * v;
            }

            return Vector2.Distance(P, p);
        }

        /// <summary>
        /// Determines if a line passes near a point
        /// </summary>
        /// <param name="A">The starting position of the line</param>
        /// <param name="B">The end position of the line</param>
        /// <param name="p">The origin point</param>
        /// <param name="dist">Determines if this is in range of a distance</param>
        /// <returns></returns>
        public static bool LineIntersectPoint(Vector3 A, Vector3 B, Vector3 p, float dist)
        {
            // Y is dropped, so the test runs in the X/Z plane.
            Vector2 na = new Vector2(A.X, A.Z);
            Vector2 nb = new Vector2(B.X, B.Z);
            Vector2 np = new Vector2(p.X, p.Z);

            return LineIntersectPoint(na, nb, np, dist);
        }

        /// <summary>
        /// Determines if a line passes near a point
        /// </summary>
        /// <param name="A">The starting position of the line</param>
        /// <param name="B">The end position of the line</param>
        /// <param name="p">The origin point</param>
        /// <param name="dist">Determines if this is in range of a distance</param>
        /// <returns></returns>
        public static bool LineIntersectPoint(Vector2 A, Vector2 B, Vector2 p, float dist)
        {
            float dSE = DistanceLineSegmentToPoint(A, B, p);
            // The test is inclusive: a point exactly dist away counts as near.
            if (dSE <= dist)
                return true;
            return false;
        }

        // Crypto

        public static string CreateEncryptedString(string myString, string hexiv, string key)
        {
            // Rijndael (AES) cipher.
            RijndaelManaged myRijndael = new RijndaelManaged();

            // The key bytes must number 16, 24 or 32. The hex IV must decode to 16 bytes (32 hex
            // characters) to match the 128-bit block.
            myRijndael.Padding = PaddingMode.Zeros;
            myRijndael.Mode = CipherMode.CBC;
            myRijndael.BlockSize = 128;
	        myRijndael.Key = Encoding.UTF8.GetBytes(key);
            myRijndael.IV = StringToByteArray(hexiv);

            // Create an encryptor to perform the stream transform.
            ICryptoTransform encryptor = myRijndael.CreateEncryptor(myRijndael.Key, myRijndael.IV);

            // Create the streams used for encryption.
            MemoryStream msEncrypt = new MemoryStream();
            CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);
            StreamWriter swEncrypt = new StreamWriter(csEncrypt);

            swEncrypt.Write(myString);
            swEncrypt.Flush();
            // Flush alone leaves the final padded block buffered inside the CryptoStream.
            // FlushFinalBlock writes it out before the stream is read.
            csEncrypt.FlushFinalBlock();
            byte[] final = new byte[msEncrypt.Length];
            msEncrypt.Position = 0;
            msEncrypt.Read(final, 0, (int)msEncrypt.Length);

            return ByteArrayToHexString(final);
        }

        public static byte[] StringToByteArray(string hex)
        {
            // The input needs an even length, since an odd trailing character makes Substring
            // throw. Non-hex characters make Convert.ToByte throw FormatException.
            int NumberChars = hex.Length;
            byte[] bytes = new byte[NumberChars / 2];
            for (int i = 0; i < NumberChars; i += 2)
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            return bytes;
        }

        public static string ByteArrayToHexString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }

        public static string DecryptData(string sInputFilename)
        {
            string sKey = "SECRET00";
            DESCryptoServiceProvider desCrypto = new DESCryptoServiceProvider();

            // The key and the IV come from the same ASCII string, which must be 8 bytes long.
            desCrypto.Key = ASCIIEncoding.ASCII.GetBytes(sKey);
            desCrypto.IV = ASCIIEncoding.ASCII.GetBytes(sKey);

            // Backslashes are changed to forward slashes before the file is opened.
            FileStream fsInput = new FileStream(sInputFilename.Replace('\\', '/'), FileMode.Open, FileAccess.Read);

            ICryptoTransform desdecrypt = desCrypto.CreateDecryptor();
            CryptoStream cryptostreamDecr = new CryptoStream(fsInput, desdecrypt, CryptoStreamMode.Read);
            StreamReader reader = new StreamReader(cryptostreamDecr);
            return reader.ReadToEnd();
        }
    }
}
