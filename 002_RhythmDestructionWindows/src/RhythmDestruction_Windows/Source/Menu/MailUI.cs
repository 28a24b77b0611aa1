using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Net;
using RhythmDestruction_Windows.Source.UI;

namespace RhythmDestruction_Windows.Source.Menu
{
    /// <summary>
    /// Modal mail window drawn over the menus, either reading a received message or composing one
    /// to another player. While it is visible GameEngine gives it the menu input instead of the
    /// menus.
    /// </summary>
    public class MailUI
    {
        private bool visible = false;
        private bool reading = false;
        private string otherUser = "";

        private Popup popup;
        private PopupButton sendButton, cancelButton, closeButton;

        /// <summary>
        /// The buttons take MenuManager's popup images, so this must run after MenuManager has
        /// loaded them.
        /// </summary>
        public void LoadContent()
        {
            sendButton = new PopupButton("Send");
            sendButton.callback = delegate { SendMessage(popup.inputBox.text); };

            cancelButton = new PopupButton("Cancel");
            cancelButton.callback = delegate { Close(); };

            closeButton = new PopupButton("Close");
            closeButton.callback = delegate { Close(); };
        }

        /// <summary>
        /// Opens the window for otherUser: reading shows messageText from them, otherwise an empty
        /// message to them is composed. visible false closes the window.
        /// </summary>
        public void Initialize(bool visible, string otherUser, bool reading, string messageText)
        {
            this.visible = visible;
            this.otherUser = otherUser;
            this.reading = reading;

            popup = new Popup();

            if (reading)
            {
                popup.msg = messageText;
                popup.buttons.Add(closeButton);
            }
            else
            {
                popup.msg = "";
                popup.MakeInputBox();
                // Two lines of text fit between the header and the buttons.
                popup.inputBox.position = new Vector2(Popup.POPUP_LOC_X - Popup.POPUP_WIDTH / 2 + 20, Popup.POPUP_LOC_Y + 50);
                popup.inputBox.width = Popup.POPUP_WIDTH - 40;
                popup.inputBox.SIZEOFTEXT = 128;
                popup.buttons.Add(sendButton);
                popup.buttons.Add(cancelButton);
            }
        }

        public bool GetVisibility()
        {
            return visible;
        }

        public void Update()
        {
            if (!visible)
            {
                return;
            }

            // Escape or B closes the window in both modes; confirm fires the selected button.
            if (GameEngine.Instance.IsBPressed(true) || Input.KeyboardKeyJustPressed(Keys.Escape))
            {
                Close();
                return;
            }

            popup.Update();

            // The movement keys are letters too, so typing them would move the selection off
            // Send; while composing, confirm always sends and Cancel is reached by mouse or
            // Escape.
            if (!reading)
            {
                popup.currentButton = 0;
            }
        }

        /// <summary>
        /// Called inside Game1's SpriteBatch Begin/End.
        /// </summary>
        public void Draw()
        {
            if (!visible)
            {
                return;
            }

            SpriteBatch sb = Program.game.SpriteBatch;
            popup.Draw(sb);

            string header = reading ? "Message from " + otherUser : "Message to " + otherUser;
            TextDrawer.DrawText(sb, Font.ArialBlack14, header.ToUpper(), new Rectangle(Popup.POPUP_LOC_X - Popup.POPUP_WIDTH / 2, Popup.POPUP_LOC_Y + 15, Popup.POPUP_WIDTH, 30), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, Game1.PopupTextColor);
        }

        /// <summary>
        /// Posts message to otherUser and closes the window; Send passes the typed text. An empty
        /// message is not sent and the window stays open.
        /// </summary>
        public void SendMessage(string message)
        {
            if (message.Trim() == "")
            {
                return;
            }

            // The recipient and the message are escaped so that '&' or '=' typed by the player
            // cannot break the form fields.
            string post = "loginName=" + ProfileManager.Instance.GetCurrentProfileName();
            post += "&password=" + ProfileManager.Instance.GetCurrentPassword();
            post += "&functionToCall=sendMail";
            post += "&param1=" + Uri.EscapeDataString(otherUser);
            post += "&param2=" + Uri.EscapeDataString(message);

            WebManager.Instance.HttpPost(post, Game1.WEBSERVER + "misc.php");

            Close();
        }

        private void Close()
        {
            visible = false;
        }
    }
}
