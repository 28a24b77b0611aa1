/*
 * Wraps the game's network access behind one singleton: a server reachability check, a login that
 * sends an encrypted form POST, Facebook sign-in through a hidden WebBrowser, posting scores to
 * the Facebook feed, and opening website pages. LogIn builds a query-style string and hands it to
 * HttpPost, which encrypts each value, posts it, and decrypts the reply. Facebook work shares the
 * static accessToken: FacebookStuff starts navigation, the Navigated handler stores the token, and
 * PostScoresToFB reads it, so sign-in must finish before scores are posted.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Net;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Helper;
using System.IO;
using System.Diagnostics;
using System.Text;
using Facebook;

namespace RhythmDestruction_Windows.Source.Net
{
    class WebManager
    {
        /// <summary>
        /// Built once by the static constructor, which the runtime runs a single time before first
        /// use.
        /// </summary>
        private static readonly WebManager instance;
        /// <summary>
        /// Stays null until a successful OAuth redirect is parsed in webBrowser_Navigated.
        /// </summary>
        public static string accessToken = null;

        public static WebManager Instance
        {
            get { return instance; }
        }

        static WebManager() {
            instance = new WebManager();
        }

        WebBrowser wbBrowser = new WebBrowser();

        private WebManager() {
            // Hooked here so every page the login browser reaches is checked for an OAuth result.
            wbBrowser.Navigated += new WebBrowserNavigatedEventHandler(webBrowser_Navigated);
        }


        public bool IsConnected()
        {
            // Resolving "/" against the base keeps only its scheme and host, so any path in
            // WEBSERVER is dropped and the root is requested.
            Uri uriWebServer = new Uri(new Uri(Game1.WEBSERVER), "/");

            WebRequest requestWebServer = WebRequest.Create(uriWebServer);

            // Any exception, including an HTTP error status raised by GetResponse, counts as not
            // connected.
            try
            {
                WebResponse webResponse = requestWebServer.GetResponse();
                webResponse.Close();

                requestWebServer = null;

                return true;
            }
            catch
            {
                requestWebServer = null;

                return false;
            }
        }

        public void PostScoresToFB(string score, string percent, string songName)
        {
            var fb = new FacebookClient(accessToken);

            var facebookClient = new FacebookClient(accessToken);
            var parameters = new Dictionary<string, object>();

            parameters["message"] = @"";
            parameters["link"] = "http://www.game-site.example";
            parameters["picture"] = "http://game-site.example/game_content/facebook/rd.png";
            parameters["name"] = "Rhythm Destruction";
            parameters["description"] = "I just scored " + score + " (" + percent + "%) on " + songName;
            parameters["privacy"] = new { value = "ALL_FRIENDS" };

            // Posts to the feed of the user who owns accessToken.
            var result = (IDictionary<string, object>)facebookClient.Post(@"me/feed", parameters);
        }

        public void FacebookStuff()
        {
            string appId = "YOUR_FACEBOOK_APP_ID";
            // These are joined below into the comma-separated scope
            // "publish_stream,offline_access".
            string[] extendedPermissions = new[] { "publish_stream", "offline_access" };

            FacebookOAuthClient fb = new FacebookOAuthClient {ClientId = appId };
            // A token response type makes the login redirect carry the access token in its URL,
            // which webBrowser_Navigated parses.
            var parameters = new Dictionary<string, object> {
                { "response_type", "token" },
                { "display", "popup" }
            };

            if (extendedPermissions != null && extendedPermissions.Length > 0)
            {
                StringBuilder scope = new StringBuilder();
                scope.Append(string.Join(",", extendedPermissions));

                parameters["scope"] = scope.ToString();
            }

            // The url is the url for the facebook login/permissions page.
            Uri uri = fb.GetLoginUrl(parameters);

            wbBrowser.Navigate(uri);
        }

        void webBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            FacebookOAuthResult result;
            // TryParse returns false for ordinary pages, so only the OAuth redirect is acted on.
            if (FacebookOAuthResult.TryParse(e.Url, out result))
            {
                if (result.IsSuccess)
                {
                    // On failure the earlier token, if any, is left unchanged.
                    accessToken = result.AccessToken;
                }
                else
                {
                    string errorDescription = result.ErrorDescription;
                    string errorReason = result.ErrorReason;
                }
            }
        }

        public string LogIn(string username, string password)
        {
            // HttpPost splits this on '&' and '=', so an '&' inside the username or password is
            // reattached to the previous value by its merge step.
            string posts = "loginName=" + username + "&password=" + password;                                                                      
            string output = HttpPost(posts, Game1.WEBSERVER + "login.php");

            // HttpPost returns an empty string when it cannot connect, which falls through to
            // "failed" below.
            if (output == null)
                return "failed";
            // PASS is checked first, so a reply containing both markers yields "pass".
            if (output.Contains("PASS"))
            {
                return "pass";
            }
            if (output.Contains("FAILED"))
            {
               return "badpass";
            }
            return "failed";
        }

        public void LaunchWebsite()
        {
            LaunchWebsite("download");
        }

        /// <summary>
        /// An unrecognised state opens no page but still exits the game.
        /// </summary>
        public void LaunchWebsite(string state)
        {
            if(state == "download")
                Process.Start(new ProcessStartInfo("http://www.game-site.example/update.php") { UseShellExecute = true });
            else if(state == "lostPassword")
                Process.Start(new ProcessStartInfo("http://www.game-site.example/lostPassword.php") { UseShellExecute = true });

            Program.game.ExitGame();
        }

        public string HttpPost(string parameters, string url)
        {
            Crypto3DES crypto = new Crypto3DES();

            List<string> pieces = new List<string>();
            // A piece without '=' is glued back onto the previous piece with '&'; for
            // "loginName=a&b&password=x" this gives "loginName=a&b" and "password=x".
            foreach (string piece in parameters.Split('&'))
            {
                if (piece.Contains("=") || pieces.Count == 0)
                    pieces.Add(piece);
                else
                    pieces[pieces.Count - 1] += "&" + piece;
            }
            string[] posts = pieces.ToArray();
            List<string> keys = new List<string>();
            List<string> values = new List<string>();

            //Encrypt
            string charset = "abcdefghijklmnopqrstuvwxyz123456789";
            string rand = "";
            for (int j = 0; j < 9; j++)
                rand += charset[(int)Helper.Helper.RandomBetween(0f, (float)charset.Length - 1)];

            for (int i = 0; i < posts.Length; i++)
            {
                // A fresh nine-character prefix from the charset is drawn for each value, so equal
                // values encrypt differently per request.
                rand = "";
                for (int j = 0; j < 9; j++)
                    rand+= charset[(int)Helper.Helper.RandomBetween(0f, (float)charset.Length-1)];

                // Splitting at the first '=' only keeps any later '=' inside the value.
                string[] item = posts[i].Split(new[] { '=' }, 2);
                keys.Add(item[0]);
                item[1] = rand + item[1];
                // Plus signs are percent-encoded because a form-urlencoded reader would turn a raw
                // '+' into a space.
                values.Add(crypto.Encrypt3DES(item[1]).Replace("+", "%2B"));
            }
            
            //Compose new WWW form
            string compose = "";
            // Keys are sent as given and joined with '&' in their original order.
            for (int i = 0; i < keys.Count; i++)
            {
                compose += keys[i] + "=" + values[i];
                if (i < keys.Count - 1)
                    compose += "&";
            }

            // Only WebException is caught in this method; other exceptions reach the caller.
            WebRequest request = WebRequest.Create(url);
            request.ContentType = "application/x-www-form-urlencoded";
            request.Method = "POST";

            byte[] postBytes = System.Text.Encoding.ASCII.GetBytes(compose);
            Stream requestStream = null;

            bool cannotConnect = false;

            try
            {
                // ContentLength must be set before GetRequestStream is called.
                request.ContentLength = postBytes.Length;

                requestStream = request.GetRequestStream();
                requestStream.Write(postBytes, 0, postBytes.Length);
            }
            catch (WebException e)
            {
                // Skips the response step below so the method returns an empty string.
                cannotConnect = true;

                // Popups are shown only outside gameplay and stage results, so a failed request
                // during play stays silent.
                if (Engine.GameEngine.Instance.currentGameState != Engine.GameEngine.GameState.IN_GAME &&
                    Engine.GameEngine.Instance.currentGameState != Engine.GameEngine.GameState.STAGE_RESULTS)
                {
                    Menu.MenuManager.Instance.ClosePopup();
                    // The Facebook screen gets a timed message; every other screen gets the
                    // engine's reconnect popup.
                    if (Menu.MenuManager.Instance.CurrentScreenIdx == (int)Menu.MenuManager.MenuScreenIndex.SCREEN_FACEBOOK)
                    {
                        Menu.MenuManager.Instance.CreatePopup("Connection failed!", "The servers might be down. Also check your internet connection.", 3000);
                    }
                    else
                    {
                        Engine.GameEngine.Instance.ShowReconnectPopup();
                    }
                }
            }
            finally
            {
                // Runs whether the write worked or threw, so the request stream is always closed.
                if (requestStream != null)
                    requestStream.Close();
            }

            //Get the response
            string strResponse;

            if (cannotConnect == false)
            {
                try
                {
                    WebResponse webResponse = request.GetResponse();

                    if (webResponse == null)
                    {
                        strResponse = "";
                    }
                    else
                    {

                        try
                        {
                            using (StreamReader sr = new StreamReader(webResponse.GetResponseStream()))
                            {
                                // The body is trimmed before decryption, then null characters left
                                // by decryption are trimmed from the plaintext.
                                string decrypt = crypto.Decrypt3DES(sr.ReadToEnd().Trim());
                                strResponse = decrypt.Trim('\0');
                            }
                        }
                        finally
                        {
                            // Closes the response even if reading or decrypting throws.
                            webResponse.Close();
                        }
                    }
                }
                catch (WebException e)
                {
                    // Same popup rules as the connection failure above.
                    if (Engine.GameEngine.Instance.currentGameState != Engine.GameEngine.GameState.IN_GAME &&
                        Engine.GameEngine.Instance.currentGameState != Engine.GameEngine.GameState.STAGE_RESULTS)
                    {
                        Menu.MenuManager.Instance.ClosePopup();
                        if (Menu.MenuManager.Instance.CurrentScreenIdx == (int)Menu.MenuManager.MenuScreenIndex.SCREEN_FACEBOOK)
                        {
                            Menu.MenuManager.Instance.CreatePopup("Connection failed!", "The servers might be down. Also check your internet connection.", 3000);
                        }
                        else
                        {
                            Engine.GameEngine.Instance.ShowReconnectPopup();
                        }
                    }
                    //Prevent game from crashing
                    strResponse = "";
                }
            }
            else
            {
                strResponse = "";
            }


            return strResponse;
        }

    }
}
