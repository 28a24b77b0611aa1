// Stands in for the game's web server, which can't be had: login.php, register.php, AllUserStats.php,
// submitScore.php and misc.php under /leaderboard/, and the connectivity probe (any GET answers 200).
// Usage: GameServer <port> [data file, default accounts.json beside the program]; listens on 127.0.0.1 only.
// Every request value is Base64 of DES over a 9-character salt plus the value, and every reply is encrypted
// the same way, with the game's own Crypto3DES.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using RhythmDestruction_Windows.Source.Helper;

namespace GameServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            int port = int.Parse(args[0]);
            State state = State.Load(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "accounts.json"));
            Crypto3DES crypto = new Crypto3DES();

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Game server stand-in: http://127.0.0.1:" + port + "/leaderboard/");

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string reply = "OK";
                if (context.Request.HttpMethod == "POST")
                {
                    string page = Path.GetFileName(context.Request.Url.AbsolutePath);
                    try
                    {
                        Dictionary<string, string> form = ReadForm(context.Request, crypto);
                        Console.WriteLine(page + " " + form.GetValueOrDefault("functionToCall", "") + " " + form.GetValueOrDefault("loginName", form.GetValueOrDefault("username", "")));
                        reply = crypto.Encrypt3DES(state.Handle(page, form));
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(page + ": " + e.Message);
                        reply = "";
                    }
                }
                byte[] bytes = Encoding.ASCII.GetBytes(reply);
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// name=value pairs: the names are clear, each value is form-escaped Base64 of DES(salt9 + value).
        /// </summary>
        static Dictionary<string, string> ReadForm(HttpListenerRequest request, Crypto3DES crypto)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            string body = new StreamReader(request.InputStream).ReadToEnd();
            foreach (string item in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] pair = item.Split('=', 2);
                string plain = crypto.Decrypt3DES(Uri.UnescapeDataString(pair[1])).TrimEnd('\0');
                form[pair[0]] = plain.Length > 9 ? plain.Substring(9) : "";
            }
            return form;
        }
    }
}
