/*
 * Menu screen that offers to fetch purchased downloadable content and, on Yes, downloads it one
 * file at a time. Choosing Yes sets downloadingDLC, and the next Draw turns on downloadAnimating,
 * which lets Update run its steps. First every item in the game's download queue is exchanged with
 * the web server for a list of folders and addresses. Then files are started one by one with a
 * background web client, and when the list is empty the screen returns to the main menu. Static
 * fields carry the busy flag and byte counts from the web client's event handlers to this screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Net;
using System.Net;
using System.IO;
using RhythmDestruction_Windows.Source.UI;

namespace RhythmDestruction_Windows.Source.Menu
{
    class DLCDownloader : MenuScreen
    {
        public class FileToDownload
        {
            public string downloadTo;
            public string downloadFrom;

            public FileToDownload()
            {
            }
        }

        /// <summary>
        /// Set when a background download starts and cleared by its completion handler; while it is
        /// true Update waits, so only one file transfers at a time.
        /// </summary>
        public static bool isDownloading = false;

        bool downloadingDLC;
        bool downloadAnimating;

        string fileDownloading = "";

        /// <summary>
        /// Progress text in whole kilobytes, written by the web client's progress event and shown
        /// by Draw; both stay null until the first progress report.
        /// </summary>
        public static string curDownloadBytesReceived;
        public static string curDownloadBytesTotal;

        /// <summary>
        /// Files still to fetch, built from the server replies; an entry is removed as soon as its
        /// download starts or fails.
        /// </summary>
        List<FileToDownload> manifest;

        public DLCDownloader()
        {
            menuItems = new List<MenuItem>();

            curSelection = 0;
            previousMenuID = MenuManager.INVALID_MENU_ID;
            downloadingDLC = false;
            downloadAnimating = false;
        }

        public override void Initialize()
        {
            spriteIdx = Graphics.MediaManager.Instance.LoadImage(
                    RhythmDestruction_Windows.Source.Engine.GameEngine.Instance.getContentManager(), "MenuItems\\dlc\\dlcBG", 1, 550, 400, 1f);
        }

        public override void OnScreenLoad()
        {
        }

        public override int GetCurrentSelection()
        {
            return curSelection;
        }

        public override bool ScrollUp()
        {
            if (curSelection > 0)
            {
                curSelection--;
                return true;
            }

            return false;
        }

        public override bool ScrollDown()
        {
            // Only two choices exist, 0 for Yes and 1 for No, whatever menuItems holds.
            if (curSelection < 1)
            {
                curSelection++;
                return true;
            }
            return false;
        }

        public override void OnSelection()
        {
            if (curSelection == 0)
            {
                // Only raises the request; Draw turns it into downloadAnimating, so Update begins
                // its work after the screen is next drawn.
                downloadingDLC = true;
            }
            else if (curSelection == 1)
            {
                MenuManager.Instance.GoToScreenId((int)MenuManager.SCREEN_IDS.MAIN_MENU_SCREEN_ID);
            }
        }

        public override void Update()
        {
            base.Update();

            if (isDownloading)
            {
            }
            else if (downloadAnimating)
            {
                if (Program.game.downloadQueue.Count > 0)
                {
                    // All queued items are resolved in a single frame, each post returning its
                    // reply before the next item is handled, and only then does any file download
                    // begin.
                    manifest = new List<FileToDownload>();
                    while (Program.game.downloadQueue.Count > 0)
                    {
                        // Form-encoded request with the current profile's login name and password,
                        // the server function name, and the queued item as its parameter.
                        String postMessage = "loginName=" + ProfileManager.Instance.GetCurrentProfileName();
                        postMessage += "&password=" + ProfileManager.Instance.GetCurrentPassword();

                        // we can add the function we want to call here.
                        postMessage += "&functionToCall=downloadDLC";

                        // additional parameter
                        postMessage += "&param1=" + Program.game.downloadQueue[0];

                        string value = WebManager.Instance.HttpPost(postMessage, Game1.WEBSERVER + "misc.php");

                        string[] filesArray = value.Split(';');
                        for (int i = 0; i < filesArray.Length - 1; i++)
                        {
                            string[] partition = filesArray[i].Split('|');

                            FileToDownload file = new FileToDownload();
                            file.downloadTo = partition[0];
                            file.downloadFrom = partition[1];

                            manifest.Add(file);
                        }

                        Program.game.downloadQueue.RemoveAt(0);
                    }
                }
                else if (manifest.Count > 0)
                {
                    try
                    {
                        // The local name joins downloadTo directly with the last '/' segment of
                        // the address, so downloadTo needs its own trailing separator: 'a/' plus
                        // 'x.bin' gives 'a/x.bin'.
                        string[] splitter = manifest[0].downloadFrom.Split('/');
                        string filePath = manifest[0].downloadTo + splitter[splitter.Length - 1];

                        // An entry whose folder or file would land outside the current working
                        // directory is dropped without downloading, and the return ends this
                        // frame's update.
                        if (!IsInsideGameFolder(manifest[0].downloadTo) || !IsInsideGameFolder(filePath))
                        {
                            manifest.RemoveAt(0);
                            return;
                        }

                        if (!Directory.Exists(manifest[0].downloadTo))
                        {
                            Directory.CreateDirectory(manifest[0].downloadTo);
                        }

                        fileDownloading = filePath;
                        DownLoadFileInBackground(manifest[0].downloadFrom, filePath);
                        manifest.RemoveAt(0);                                                
                    }
                    catch (Exception ex)
                    {
                        string m = ex.Message;
                        // Any failure, from a malformed address to a directory error, discards
                        // only this entry, so the rest of the list still proceeds.
                        manifest.RemoveAt(0);
                    }
                }
                else
                {
                    // Nothing queued and nothing pending, so both flags are reset and the screen
                    // goes back to the main menu.
                    downloadAnimating = false;
                    downloadingDLC = false;

                    MenuManager.Instance.GoToScreenId((int)MenuManager.SCREEN_IDS.MAIN_MENU_SCREEN_ID);
                }
            }
        }

        private static bool IsInsideGameFolder(string path)
        {
            // The root gets a trailing separator so that a sibling folder such as 'Game2' cannot
            // pass a prefix test against 'Game'.
            string root = Path.GetFullPath(Directory.GetCurrentDirectory());
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;

            // GetFullPath resolves '..' segments, and Combine returns the path unchanged when it
            // is already rooted, so '..\x' or an absolute path elsewhere fails the
            // case-insensitive prefix check.
            string full = Path.GetFullPath(Path.Combine(root, path));
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        public static void DownLoadFileInBackground(String address, String fileName)
        {
            Uri source = new Uri(address);
            // Each call makes a new client, but the handlers are static, so whichever client
            // raises them updates the same shared fields.
            WebClient client = new WebClient();

            // Specify a DownloadFileCompleted handler here.
            client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(DownloadFileCompleted);
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadProgressCallback);
            client.DownloadFileAsync(source, fileName);

            // The Uri constructor throws on a malformed address before this flag is set, and
            // Update's catch then drops the entry.
            isDownloading = true;
        }

        private static void DownloadFileCompleted(Object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // Raised on success, error and cancellation alike, so a failed transfer also lets
            // Update move on to the next file.
            isDownloading = false;
        }

        private static void DownloadProgressCallback(object sender, DownloadProgressChangedEventArgs e)
        {
            // Integer division by 1000, so 2500 bytes shows as 2.
            curDownloadBytesReceived = (e.BytesReceived / 1000).ToString();
            curDownloadBytesTotal = (e.TotalBytesToReceive / 1000).ToString();
        }

        public override void Draw(SpriteBatch sb)
        {
            Sprite bgSprite = Graphics.MediaManager.Instance.ContentList[spriteIdx].spriteContainer;
            bgSprite.Draw(sb, new Vector2(Program.game.Res.ScreenWidth / 2 - 250, Program.game.Res.ScreenHeight / 2 - 200), Color.White, 0.0f, Vector2.Zero, 1f);

            if (downloadingDLC)
            {
                // Turning on downloadAnimating here is what starts Update's download work.
                downloadAnimating = true;

                Rectangle dicPos = new Rectangle(570, 182, 200, 200);
                TextDrawer.DrawText(sb, Font.SmallFont, "Downloading DLC", dicPos, TextHorizontalAlignment.Center, TextVerticalAlignment.Top, Color.White);

                dicPos = new Rectangle(440, 250, 225, 200);
                TextDrawer.DrawText(sb, Font.SmallFont, "Downloading...", dicPos, TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);

                // The file name and byte counts show only while entries remain in manifest;
                // because each entry is removed when its download starts, the last file's progress
                // is not displayed.
                if (manifest != null && manifest.Count > 0)
                {
                    dicPos = new Rectangle(440, 275, 250, 200);
                    TextDrawer.DrawText(sb, Font.SmallFont, fileDownloading, dicPos, TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.LightGray);

                    dicPos = new Rectangle(440, 300, 250, 200);
                    TextDrawer.DrawText(sb, Font.SmallFont, curDownloadBytesReceived + "kb / " + curDownloadBytesTotal + "kb", dicPos, TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.LightGray);
                }
            }
            else
            {
                Rectangle dicPos = new Rectangle(570, 182, 200, 200);
                TextDrawer.DrawText(sb, Font.SmallFont, "New DLC Detected", dicPos, TextHorizontalAlignment.Center, TextVerticalAlignment.Top, Color.White);

                dicPos = new Rectangle(440, 250, 225, 200);
                TextDrawer.DrawText(sb, Font.SmallFont, "We have detected that you have yet to download", dicPos, TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);

                dicPos = new Rectangle(440, 275, 225, 200);
                TextDrawer.DrawText(sb, Font.SmallFont, "some DLC that you have purchased.", dicPos, TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);

                dicPos = new Rectangle(440, 325, 225, 200);
                TextDrawer.DrawText(sb, Font.SmallFont, "Would you like to download it now?", dicPos, TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);

                for (int i = 0; i < menuItems.Count; i++)
                {
                    bool isCurrentlySelected = (curSelection == i);

                    menuItems[i].Draw(sb, isCurrentlySelected);
                }

                Color c = Color.White;

                dicPos = new Rectangle(540, 414, 225, 200);
                // Yes and No are drawn as text that is white when selected and slate grey
                // otherwise, matching curSelection 0 and 1.
                TextDrawer.DrawText(sb, Font.HudFont, "Yes", dicPos, TextHorizontalAlignment.Center, TextVerticalAlignment.Top, curSelection == 0 ? c : Color.LightSlateGray);

                dicPos = new Rectangle(540, 464, 225, 200);
                TextDrawer.DrawText(sb, Font.HudFont, "No", dicPos, TextHorizontalAlignment.Center, TextVerticalAlignment.Top, curSelection == 1 ? c : Color.LightSlateGray);
            }
        }
    }
}
