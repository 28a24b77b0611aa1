/*
 * Runs the title menu. Menu entries are drawn into an off-screen target, and the background,
 * clouds, ribbon, logos and credits panel are then drawn onto the bloom frame target. Two panels,
 * one for options and one for medals, are built the first time they are needed and open in place
 * of their menu entries; opening one pushes the other entries up or down around it. Mouse picking
 * reads the pixel under the cursor from a colour-keyed collision texture and matches it against
 * fixed colour tables. Choosing an option goes through ConfirmPressed, which changes engine,
 * window or profile settings and saves the game config, while the static changingControls flag
 * makes HandleInput consume all input until a popup is done.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using RhythmDestruction_Windows.Source.Audio;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Rhythm;
using RhythmDestruction_Windows.Source.UI;
using System;
using System.Collections.Generic;

namespace RhythmDestruction_Windows.Source.Menu
{
	class MainMenuScreen : MenuScreen
	{
		/// <summary>
		/// Pulses between about 0.45 and 0.7 in Update; bgLightFadeIn records which way it is
		/// heading, and the value can overshoot either bound by one step before turning.
		/// </summary>
		float bgLightAlpha = 0.0f;
		bool bgLightFadeIn = true;
		/// <summary>
		/// Set by ResetMenuItemsPosition and cleared by Update once every entry is back at its
		/// recorded origin; while it is set, input and panel expansion are refused.
		/// </summary>
		bool movingMenuItems = false;

		/// <summary>
		/// Values of curSelection that put the medals and options entries in focus, so they must
		/// match the order of menuItems.
		/// </summary>
		static int medalsIndex = 2;
		static int optionsIndex = 3;

		public MenuItemExpanded optionsExpanded;
		MedalsExpanded medalsExpanded;
		/// <summary>
		/// While the credits are showing, menu entries and panels are not drawn and
		/// GetIsInputEnabled refuses every action.
		/// </summary>
		Credits credits = new Credits();

		/// <summary>
		/// True only when the options panel exists, the selection is on the options entry and the
		/// panel is open; ConfirmPressed acts only in this state.
		/// </summary>
		bool GetIsOptionExpandedInFocus()
		{
			if (optionsExpanded == null) return false;
			return curSelection == optionsIndex && optionsExpanded.GetExpandedOut();
		}

		bool GetIsMedalsExpandedInFocus()
		{
			if (medalsExpanded == null) return false;
			return curSelection == medalsIndex && medalsExpanded.GetExpandedOut();
		}

        /// <summary>
        /// Holds the value text of the option being rebound, set in ConfirmPressed and passed to
        /// ChangeControlKey by HandleInput when the next key arrives.
        /// </summary>
        string controlToChange;

        int controlsTabHighlightIndex;
        int volumeTabIndex;
        int volumeTabHighlightIndex;
        int miscTabIndex;
        int miscTabHighlightIndex;

        int videoTabIndex;
        int videoTabHighlightIndex;

        int menuBGLightIndex;

        int controlTabIndex;

		/// <summary>
		/// Rest positions of the menu entries, recorded once, the first time either panel is built;
		/// Update slides entries back to these after ResetMenuItemsPosition.
		/// </summary>
		Microsoft.Xna.Framework.Vector2[] menuItemLocationOrigins;

        int menuBackgroundFloor;

        /// <summary>
        /// Static, so popup callbacks can clear changingControls; besides key rebinding, the
        /// volume, brightness and audio-offset editors also raise it.
        /// </summary>
        public static int tutorialPop;
        public static bool changingControls = false;

        public static bool showingTutorialPop = false;
        public static bool showingCalibrationPop = false;

		/// <summary>
		/// Starts below zero, which delays the logo fade. At 0.035 per frame with a speed offset of
		/// 1, it takes about 86 frames to reach 0 and about 29 more to reach 1, where Update clamps
		/// it.
		/// </summary>
		float logoAlpha = -3.0f;
        int solsaFenLogo;
		int creditsBG;

		int numChallengesBG;
		BitmapFont pendingChallengesFont;

		/// <summary>
		/// Each colour marks one clickable region in the main-menu collision map; the array index
		/// is the curSelection that a hit on that colour selects.
		/// </summary>
		Color[] menuColors = new Color[5];
        int menuCollisionMapIndex;

		/// <summary>
		/// Colours for the options-panel collision map. In Update, indices 4 to 12 select panel
		/// entries 0 to 8 (index minus 4), index 3 selects menu entry 4, and indices 0 to 2 select
		/// the menu entries with the same number.
		/// </summary>
		Color[] menuOptionsColors = new Color[13];
		int menuOptionsCollisionMapIndex;

        int rdLogo;

		public override void OnScreenExit()
		{
			// Releases the ribbon started by PlayRibbon in OnScreenLoad.
			MenuManager.Instance.UnloadRibbon();
		}

        public override void OnScreenLoad()
        {
            Game1.INPUT_LOCKED = false;
            // Calibration takes priority over the tutorial: if both flags are 1, the tutorial
            // stays pending until FirstTimeCalibrationClosed. Each flag is reset to 0 so its popup
            // appears only once, and input stays locked while the popup is up.
            if (Game1.SHOW_CALIBRATION == 1)
            {
                Game1.SHOW_CALIBRATION = 0;

                showingCalibrationPop = true;
                Game1.INPUT_LOCKED = true;
                MenuManager.Instance.StartAudioOffsetSetter();
            }
            else if (Game1.SHOW_TUTORIAL == 1)
            {
                Game1.SHOW_TUTORIAL = 0;

                showingTutorialPop = true;
                Game1.INPUT_LOCKED = true;
            }


            // PlayRibbon runs before base.OnScreenLoad on every load, whether or not a popup was
            // raised.
            MenuManager.Instance.PlayRibbon();

            base.OnScreenLoad();
        }

        /// <summary>
        /// Meant to follow the calibration popup raised in OnScreenLoad. It unlocks input and then,
        /// if the tutorial flag is still 1, shows the tutorial and locks input again.
        /// </summary>
        public void FirstTimeCalibrationClosed()
        {
            Game1.INPUT_LOCKED = false;
            if (Game1.SHOW_TUTORIAL == 1)
            {
                Game1.SHOW_TUTORIAL = 0;

                showingTutorialPop = true;
                Game1.INPUT_LOCKED = true;
            }
        }

        /// <summary>
        /// Rebuilds the off-screen menu target at the current screen size, as the constructor does;
        /// without it, after a resolution change Draw would keep rendering entries into a target of
        /// the old size.
        /// </summary>
        public void UpdateResolution()
        {
            GraphicsDevice device = Program.game.GraphicsDevice;
            PresentationParameters pp = device.PresentationParameters;
            SurfaceFormat format = pp.BackBufferFormat;
            rTarg = new RenderTarget2D(device, Program.game.Res.ScreenWidth, Program.game.Res.ScreenHeight, false, format, DepthFormat.None, device.PresentationParameters.MultiSampleCount, RenderTargetUsage.DiscardContents);
        }

		/// <summary>
		/// Refuses every action while credits show, entries slide back, or either panel reports its
		/// input disabled. Otherwise, when a panel is open and focused, the panel handles the
		/// action first. A true result means the action leaves the panel, so the panel is toggled
		/// through ExpandOptions or ExpandMedals and true is returned so the base screen may move
		/// the selection.
		/// </summary>
		public override bool GetIsInputEnabled(MenuManager.INPUT_ACTION inputAction)
		{
			if (!credits.isShowing && !movingMenuItems && (medalsExpanded == null || !medalsExpanded.GetIsInputDisabled()) && (optionsExpanded == null || !optionsExpanded.GetIsInputDisabled()))
			{
				bool changeSelection = true;
				if (GetIsOptionExpandedInFocus())
				{
					changeSelection = optionsExpanded.ChangeSelection(inputAction);
					if (changeSelection)
					{
						ExpandOptions();
					}
				}
				else if (GetIsMedalsExpandedInFocus())
				{
					changeSelection = medalsExpanded.ChangeSelection(inputAction);
					if (changeSelection)
					{
						ExpandMedals();
					}
				}
				return changeSelection;
			}
			else
			{
				return false;
			}
		}

        /// <summary>
        /// Builds the off-screen target, loads every image and the challenge-count font once, and
        /// fills the collision colour tables; the panels are built later by SetupExpandedOptions
        /// and SetupAchievements.
        /// </summary>
        public MainMenuScreen(int bgIndex)
		{
            GraphicsDevice device = Program.game.GraphicsDevice;
            PresentationParameters pp = device.PresentationParameters;
            SurfaceFormat format = pp.BackBufferFormat;
            rTarg = new RenderTarget2D(device, Program.game.Res.ScreenWidth, Program.game.Res.ScreenHeight, false, format, DepthFormat.None, device.PresentationParameters.MultiSampleCount, RenderTargetUsage.DiscardContents);
			
			// spriteIdx indexes the background drawn first in Draw by DrawMenuBackground.
			spriteIdx = bgIndex;

			menuItems = new List<MenuItem>();

            curSelection = 0;
            previousMenuID = MenuManager.INVALID_MENU_ID;

			pendingChallengesFont = new BitmapFont("Content\\Fonts\\useralphabet.xml");
			pendingChallengesFont.Reset(Program.game.GraphicsDevice);
			pendingChallengesFont.ALIGNMENT = 1;

            // LoadImage returns an index into MediaManager.Instance.ContentList; Draw and Update
            // look images up through these stored indices.
            numChallengesBG = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\challengeNotification", 1, 123, 15, 1f);

            controlTabIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\menuDropDown\\controlsTab", 1, 123, 15, 1f);
            controlsTabHighlightIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\menuDropDown\\controlsTabHilight", 1, 123, 15, 1f);

            volumeTabIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\menuDropDown\\volumeTab", 1, 123, 15, 1f);
            volumeTabHighlightIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\menuDropDown\\volumeTabHilight", 1, 123, 15, 1f);

            miscTabIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\menuDropDown\\miscTab", 1, 123, 15, 1f);
            miscTabHighlightIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\menuDropDown\\miscTabHilight", 1, 123, 15, 1f);

            videoTabIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\menuDropDown\\videoTab", 1, 123, 15, 1f);
            videoTabHighlightIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\menuDropDown\\videoTabHilight", 1, 123, 15, 1f);

			menuBGLightIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\menuLight", 1, 1, 1, 1f);
			// The two collision maps are read back pixel by pixel in Update, so their region
			// colours must equal the values set in menuColors and menuOptionsColors exactly.
			menuCollisionMapIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\menuCollisionMap", 1, 336, 404, 1f);
			menuOptionsCollisionMapIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\menuCollisionMapOptions", 1, 477, 549, 1f);
            menuBackgroundFloor = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\menuBGFiller", 1, 1280, 720, 1f);

            rdLogo = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\introAnim\\rdLogo", 1, 1280, 720, 1f);
            tutorialPop = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\tutPopup", 1, 1280, 720, 1f);
			solsaFenLogo = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\solsaFen", 1, 1, 1, 1f);
			creditsBG = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\creditsPopup", 1, 1, 1, 1f);

			menuColors[0] = new Color(237, 28, 36); // main menu
			menuColors[1] = new Color(255, 174, 201); // achievements menu
			menuColors[2] = new Color(255, 127, 39); // game/story mode
			menuColors[3] = new Color(34, 177, 76); // options
			menuColors[4] = new Color(181, 230, 29); // exit

			menuOptionsColors[0] = new Color(255, 0, 0); // up
			menuOptionsColors[1] = new Color(255, 255, 0); // down
			menuOptionsColors[2] = new Color(255, 171, 255); // left
			menuOptionsColors[3] = new Color(0, 30, 255); // right

			menuOptionsColors[4] = new Color(255, 108, 0); // video - resolution
			menuOptionsColors[5] = new Color(164, 033, 141); // video - window mode
			menuOptionsColors[6] = new Color(164, 255, 141); // video - quality
			menuOptionsColors[7] = new Color(198, 149, 141); // video - vsync
			menuOptionsColors[8] = new Color(198, 149, 13); // video - bloom
			menuOptionsColors[9] = new Color(198, 31, 102); // video - lights
			menuOptionsColors[10] = new Color(116, 018, 060); // video - brightness

			menuOptionsColors[11] = new Color(60, 228, 179); // misc - button
			menuOptionsColors[12] = new Color(191, 42, 67); // misc - replay tutorial
		}

        /// <summary>
        /// Builds the medals panel only once; later calls do nothing while medalsExpanded is
        /// non-null.
        /// </summary>
        public void SetupAchievements()
		{
			if (medalsExpanded == null)
			{
				// Origins are captured before any panel moves an entry; SetupExpandedOptions has
				// the same guard, so whichever runs first records them.
				if (menuItemLocationOrigins == null)
				{
					menuItemLocationOrigins = new Vector2[menuItems.Count];
					for (int i = 0; i < menuItems.Count; i++)
					{
						menuItemLocationOrigins[i] = menuItems[i].GetPosition();
					}
				}

				medalsExpanded = new MedalsExpanded();
				medalsExpanded.LoadContent();
                // ConfirmPressed is handed over as the confirm callback, but it acts only when the
                // options panel is in focus.
                medalsExpanded.Initialize(ConfirmPressed);
			}
		}

        /// <summary>
        /// Builds the options panel only once. Tabs are numbered in the order added (0 controls, 1
        /// volume, 2 video, 3 misc), and the order of options within each tab is the option index
        /// that ConfirmPressed and RefreshControls depend on, so reordering here must be matched
        /// there.
        /// </summary>
        public void SetupExpandedOptions()
        {
            if (optionsExpanded == null)
            {
                if (menuItemLocationOrigins == null)
                {
                    menuItemLocationOrigins = new Vector2[menuItems.Count];
                    for (int i = 0; i < menuItems.Count; i++)
                    {
                        menuItemLocationOrigins[i] = menuItems[i].GetPosition();
                    }
                }

                // The feed toggle starts on index 1, "Enabled", each time this panel is built;
                // ConfirmPressed flips it between 0 and 1.
                tickerEnableToggle = new OptionToggle();
                tickerEnableToggle.label = "Feed";
                tickerEnableToggle.currentToggle = 1;

                tickerEnableToggle.options = new List<string>();
                tickerEnableToggle.options.Add("Disabled");
                tickerEnableToggle.options.Add("Enabled");

				optionsExpanded = new MenuItemExpanded();
				optionsExpanded.LoadContent();
                optionsExpanded.Initialize(ConfirmPressed);
                
                optionsExpanded.AddMenuTab(new Rectangle(), controlTabIndex, controlsTabHighlightIndex);
                optionsExpanded.AddTabOption(0, "Up", GameEngine.Instance.playerControls.GetUpLabel());
                optionsExpanded.AddTabOption(0, "Down", GameEngine.Instance.playerControls.GetDownLabel());
                optionsExpanded.AddTabOption(0, "Left", GameEngine.Instance.playerControls.GetLeftLabel());
                optionsExpanded.AddTabOption(0, "Right", GameEngine.Instance.playerControls.GetRightLabel());
				optionsExpanded.AddTabOption(0, "Attack Up", GameEngine.Instance.playerControls.GetAttackUpLabel());
				optionsExpanded.AddTabOption(0, "Attack Down", GameEngine.Instance.playerControls.GetAttackDownLabel());
				optionsExpanded.AddTabOption(0, "Attack Left", GameEngine.Instance.playerControls.GetAttackLeftLabel());
				optionsExpanded.AddTabOption(0, "Attack Right", GameEngine.Instance.playerControls.GetAttackRightLabel());
				optionsExpanded.AddTabOption(0, "Speed Boost", GameEngine.Instance.playerControls.GetSprintLabel());

                optionsExpanded.AddMenuTab(new Rectangle(), volumeTabIndex, volumeTabHighlightIndex);
                optionsExpanded.AddTabOption(1, "Master Volume", GameEngine.Instance.GetVolume("master").ToString());
                optionsExpanded.AddTabOption(1, "Music Volume", GameEngine.Instance.GetVolume("music").ToString());
                optionsExpanded.AddTabOption(1, "Sound Effects Volume", GameEngine.Instance.GetVolume("fx").ToString());
                optionsExpanded.AddTabOption(1, "Audio Offset", RhythmEngine.AUDIO_OFFSET.ToString());

                optionsExpanded.AddMenuTab(new Rectangle(), videoTabIndex, videoTabHighlightIndex);

                // resString stays empty for any mode not listed in the switch.
                string resString = "";
                switch (Program.game.Res.Mode)
                {
                    case ScreenMode.Res4x3:
                        {
                            resString = "4x3";
                            break;
                        }
                    case ScreenMode.Res16x9:
                        {
                            resString = "16x9";
                            break;
                        }
                    case ScreenMode.Res16x10:
                        {
                            resString = "16x10";
                            break;
                        }
                }

                optionsExpanded.AddTabOption(2, "Resolution", resString);

                string windowString = "";
                windowString = Program.game.GraphicsDeviceManager.IsFullScreen ? "On" : "Off";

                optionsExpanded.AddTabOption(2, "Full Screen", windowString);
				optionsExpanded.AddTabOption(2, "Overall Quality", GameEngine.Instance.GetQualityDescription());
				optionsExpanded.AddTabOption(2, "VSync", GameEngine.V_SYNC ? "On" : "Off");
				optionsExpanded.AddTabOption(2, "Bloom", GameEngine.Instance.BLOOM_ENABLED ? "On" : "Off");
				optionsExpanded.AddTabOption(2, "Advanced Lighting", GameEngine.Instance.LIGHTS_ENABLED ? "On" : "Off");

				// Maps brightnessAmount onto the 0 to 100 scale used by the brightness popup: -0.2
				// gives -20 + 50 = 30, and 0.127 gives 62.7, which the cast truncates to 62.
				int brightVal = (int)((Program.game.brightnessAmount * 100.0f) + 50.0f);
				optionsExpanded.AddTabOption(2, "Brightness", brightVal.ToString());

				optionsExpanded.AddMenuTab(new Rectangle(), miscTabIndex, miscTabHighlightIndex);
                optionsExpanded.AddTabOption(3, tickerEnableToggle.label, tickerEnableToggle.options[tickerEnableToggle.currentToggle]);
                optionsExpanded.AddTabOption(3, "Button Icons", !GameEngine.USE_GAMEPAD_ICONS ? "Arrows" : "Controller");
                optionsExpanded.AddTabOption(3, "Replay Tutorial", "Start");

				// The skin option is added only when there are two or more skins, so the misc tab
				// has three or four options, and option 3 in ConfirmPressed can be chosen only in
				// that case.
				if (ProfileManager.Instance.customSkins.Count > 1)
				{
					optionsExpanded.AddTabOption(3, "Player Ship Skin", ProfileManager.Instance.GetCurrentShipSkinName());
				}
            }
        }

        public void RefreshOptions()
        {
        }

        /// <summary>
        /// Rewrites the nine control labels by moving the selection through indices 0 to 8 in the
        /// order the controls tab was filled; it leaves the selection on 8, which is why
        /// HandleInput saves and restores it.
        /// </summary>
        private void RefreshControls()
        {
            optionsExpanded.SetSelection(0);
            optionsExpanded.RefreshCurrentOption(GameEngine.Instance.playerControls.GetUpLabel());

            optionsExpanded.SetSelection(1);
            optionsExpanded.RefreshCurrentOption(GameEngine.Instance.playerControls.GetDownLabel());

            optionsExpanded.SetSelection(2);
            optionsExpanded.RefreshCurrentOption(GameEngine.Instance.playerControls.GetLeftLabel());

            optionsExpanded.SetSelection(3);
            optionsExpanded.RefreshCurrentOption(GameEngine.Instance.playerControls.GetRightLabel());
			
			optionsExpanded.SetSelection(4);
			optionsExpanded.RefreshCurrentOption(GameEngine.Instance.playerControls.GetAttackUpLabel());

			optionsExpanded.SetSelection(5);
			optionsExpanded.RefreshCurrentOption(GameEngine.Instance.playerControls.GetAttackDownLabel());

			optionsExpanded.SetSelection(6);
			optionsExpanded.RefreshCurrentOption(GameEngine.Instance.playerControls.GetAttackLeftLabel());

			optionsExpanded.SetSelection(7);
			optionsExpanded.RefreshCurrentOption(GameEngine.Instance.playerControls.GetAttackRightLabel());

			optionsExpanded.SetSelection(8);
			optionsExpanded.RefreshCurrentOption(GameEngine.Instance.playerControls.GetSprintLabel());
        }

        public override void OnSelection()
        {
			base.OnSelection();
        }

        /// <summary>
        /// Panel confirm callback. For tab 0, tab 1 and brightness it opens a popup and raises
        /// changingControls; for the other video and misc options it changes the setting at once
        /// and refreshes the shown value. The current selection is assumed to be the option passed
        /// in, because RefreshCurrentOption writes to it.
        /// </summary>
        public void ConfirmPressed(int tab, int option)
        {
            if (GetIsOptionExpandedInFocus())
            {
                // This returns the option's shown value, not its name; tab 1 and brightness parse
                // it as an integer, and GetOptionDescription supplies the name for the prompt.
                controlToChange = optionsExpanded.GetOptionLabel(tab, option);
                List<PopupButton> popButtons = new List<PopupButton>();
                if (tab == 0)
                {
                    changingControls = true;
                    PopupButton cancelPopBtn = new PopupButton("Cancel");
                    // Cancel closes the popup and clears the flag; until then HandleInput treats
                    // the next pressed key as the new binding.
                    cancelPopBtn.callback = delegate { MenuManager.Instance.ClosePopup(); changingControls = false; }; 
                    popButtons.Add(cancelPopBtn);

                    MenuManager.Instance.CreatePopup("Change Controls", "Press the new " + optionsExpanded.GetOptionDescription(tab, option) + " key.", popButtons);
                }
                else if (tab == 1)
                {
                    // Options 0 to 2 are the three volume entries, and option 3 is the audio
                    // offset, which has its own setter.
                    if (option <= 2)
                    {
                        changingControls = true;
                        string btnString = optionsExpanded.GetOptionLabel(tab, option);
                        PopupButton popBtn = new PopupButton(btnString);

                        // Runs when the popup button is confirmed and reads the toggle's final
                        // value; option is captured by the closure, so the right volume channel is
                        // set even though this method has returned.
                        popBtn.callback =
                            delegate
                            {
                                if (option == 0)
                                {
                                    GameEngine.Instance.SetVolume("master", popBtn.toggle.curVal);
                                } 
                                else if (option == 1)
                                {
                                    GameEngine.Instance.SetVolume("music", popBtn.toggle.curVal); 
                                } 
                                else if (option == 2)
                                {
                                    GameEngine.Instance.SetVolume("fx", popBtn.toggle.curVal);
                                }

                                MainMenuScreen.changingControls = false;
                                optionsExpanded.RefreshCurrentOption(popBtn.toggle.curVal.ToString());
                                GameEngine.Instance.WriteOptionsToGameConfig();
                                MenuManager.Instance.ClosePopup();
                            };

                        // The toggle moves from 0 to 100 in steps of 10, starting from the shown
                        // value; Convert.ToInt32 throws if that text is not an integer.
                        popBtn.SetToToggle();
                        popBtn.toggle.curVal = Convert.ToInt32(btnString);
                        popBtn.toggle.maxVal = 100;
                        popBtn.toggle.minVal = 0;
                        popBtn.toggle.step = 10;
                        popBtn.enabled = false;
                        popBtn.btnText = popBtn.toggle.curVal.ToString();

                        popButtons.Add(popBtn);

                        MenuManager.Instance.CreatePopup("Change Volume", "Press left or right to change the volume.", popButtons);
                    }
                    else if (option == 3)
                    {
                        changingControls = true;
                        MenuManager.Instance.StartAudioOffsetSetter();
                    }
                }
                else if (tab == 2)
                {
                    // resolution
                    if (option == 0)
                    {
                        // Each confirm advances the aspect ratio in the cycle 4x3, 16x9, 16x10 and
                        // back to 4x3, keeping the current full-screen state.
                        switch (Program.game.Res.Mode)
                        {
                            case ScreenMode.Res4x3:
                                {
                                    optionsExpanded.RefreshCurrentOption("16x9");
                                    Program.game.ChangeResolution(ScreenMode.Res16x9, Program.game.GraphicsDeviceManager.IsFullScreen);
                                    break;
                                }
                            case ScreenMode.Res16x9:
                                {
                                    optionsExpanded.RefreshCurrentOption("16x10");
                                    Program.game.ChangeResolution(ScreenMode.Res16x10, Program.game.GraphicsDeviceManager.IsFullScreen);
                                    break;
                                }
                            case ScreenMode.Res16x10:
                                {
                                    optionsExpanded.RefreshCurrentOption("4x3");
                                    Program.game.ChangeResolution(ScreenMode.Res4x3, Program.game.GraphicsDeviceManager.IsFullScreen);
                                    break;
                                }
                        }
                    }
                    // window mode
                    else if (option == 1)
                    {
                        // The label and the new mode are both taken from the negation of the
                        // current full-screen state, before ChangeResolution switches it.
                        optionsExpanded.RefreshCurrentOption(!Program.game.GraphicsDeviceManager.IsFullScreen ? "On" : "Off");
                        Program.game.ChangeResolution(Program.game.Res.Mode, !Program.game.GraphicsDeviceManager.IsFullScreen);
                    }
					// quality
					else if (option == 2)
					{
						// Steps through the quality levels in enum order and wraps from HIGH back
						// to LOW.
						GameEngine.graphicsSettings++;
						if (GameEngine.graphicsSettings > GameEngine.GRAPHICS_QUALITY.HIGH)
						{
							GameEngine.graphicsSettings = GameEngine.GRAPHICS_QUALITY.LOW;
						}

						optionsExpanded.RefreshCurrentOption(GameEngine.Instance.GetQualityDescription());
					}
					// v-sync
					else if (option == 3)
					{
						GameEngine.V_SYNC = !GameEngine.V_SYNC;
						optionsExpanded.RefreshCurrentOption(GameEngine.V_SYNC ? "On" : "Off");

                        // The new vsync value is set on the device manager, then ChangeResolution
                        // is called with the current mode and window state so the setting is
                        // reapplied.
                        Program.game.GetGraphicsDeviceManager().SynchronizeWithVerticalRetrace = GameEngine.V_SYNC;
                        Program.game.ChangeResolution(Program.game.Res.Mode, Program.game.GraphicsDeviceManager.IsFullScreen);
					}
					// bloom
					else if (option == 4)
					{
						GameEngine.Instance.BLOOM_ENABLED = !GameEngine.Instance.BLOOM_ENABLED;
						optionsExpanded.RefreshCurrentOption(GameEngine.Instance.BLOOM_ENABLED ? "On" : "Off");
					}
					// dynamic lights
					else if (option == 5)
					{
						GameEngine.Instance.LIGHTS_ENABLED = !GameEngine.Instance.LIGHTS_ENABLED;
						optionsExpanded.RefreshCurrentOption(GameEngine.Instance.LIGHTS_ENABLED ? "On" : "Off");
					}
					// brightness
					else if (option == 6)
					{
						changingControls = true;
						string btnString = optionsExpanded.GetOptionLabel(tab, option);
						PopupButton popBtn = new PopupButton(btnString);

						// Inverse of the mapping used when the panel was built. A value of 70
						// gives (70 - 50) * 0.01 = 0.2, a white overlay at alpha 0.2; 20 gives
						// -0.3, a black overlay at alpha 0.3; 50 gives 0, a white overlay with
						// zero alpha.
						popBtn.callback =
							delegate
							{
								MenuManager.Instance.ClosePopup();


								float newBright = (((float)popBtn.toggle.curVal) - 50.0f) * 0.01f;
								Program.game.brightnessAmount = newBright;

								if (newBright < 0.0f)
								{
									Program.game.brightnessColor = new Color(Color.Black, -newBright);
								}
								else
								{
									Program.game.brightnessColor = new Color(Color.White, newBright);
								}

								MainMenuScreen.changingControls = false;
								optionsExpanded.RefreshCurrentOption(popBtn.toggle.curVal.ToString());
								GameEngine.Instance.WriteOptionsToGameConfig();
							};

						popBtn.SetToToggle();
						popBtn.toggle.curVal = Convert.ToInt32(btnString);
						popBtn.toggle.maxVal = 100;
						popBtn.toggle.minVal = 0;
						// Unlike volume, brightness moves in single steps across the full 0 to 100
						// range.
						popBtn.toggle.step = 1;
						popBtn.enabled = false;
						popBtn.btnText = popBtn.toggle.curVal.ToString();

						popButtons.Add(popBtn);

						MenuManager.Instance.CreatePopup("Change Brightness", "Press left or right to change the brightness.", popButtons);
					}

                    // Saves after every video option; for brightness this runs while the popup is
                    // still open, and the popup callback saves again with the chosen value.
                    GameEngine.Instance.WriteOptionsToGameConfig();
                }
                else if (tab == 3)
                {
                    if (option == 0)
                    {
						// Convert.ToBoolean on an int is true for any non-zero value, so this
						// flips 1 to 0 and 0 to 1, and the same conversion tells EnableTicker the
						// new state.
						tickerEnableToggle.currentToggle = Convert.ToBoolean(tickerEnableToggle.currentToggle) ? 0 : 1;

                        optionsExpanded.RefreshCurrentOption(tickerEnableToggle.options[tickerEnableToggle.currentToggle]);
                        MenuManager.Instance.EnableTicker(Convert.ToBoolean(tickerEnableToggle.currentToggle));
                    }
                    else if (option == 1)
                    {
                        GameEngine.USE_GAMEPAD_ICONS = !GameEngine.USE_GAMEPAD_ICONS;

                        optionsExpanded.RefreshCurrentOption(!GameEngine.USE_GAMEPAD_ICONS ? "Arrows" : "Controller");
                    }
                    else if (option == 2)
                    {
                        showingTutorialPop = true;
                    }
					else if (option == 3)
					{
						// Cycles to the next ship skin and wraps to index 0 after the last.
						ProfileManager.Instance.currentSkinIndex++;
						if(ProfileManager.Instance.currentSkinIndex >= ProfileManager.Instance.customSkins.Count)
						{
							ProfileManager.Instance.currentSkinIndex = 0;
						}
						optionsExpanded.RefreshCurrentOption(ProfileManager.Instance.GetCurrentShipSkinName());
					}

                    GameEngine.Instance.WriteOptionsToGameConfig();
                }
            }
        }

        /// <summary>
        /// While changingControls is set, this consumes all input and returns true even on frames
        /// with no key, so the base screen never sees it. A null result from ChangeControlKey
        /// leaves the popup open, and the next pressed key is tried on a later frame.
        /// </summary>
        public override bool HandleInput()
        {
            if (changingControls)
            {
                Keys[] keys = Helper.Input.Keyboard.GetPressedKeys();
                if (keys.Length > 0)
                {
                    // Only the first entry of the pressed-keys array is used when several keys are
                    // held.
                    string curPop = GameEngine.Instance.playerControls.ChangeControlKey(keys[0], controlToChange);
                    if (curPop != null)
                    {
                        // RefreshControls moves the panel selection, so the index is saved first
                        // and restored afterwards.
                        int curSelIndex = optionsExpanded.GetSelectionIndex();
                        RefreshControls();
						optionsExpanded.SetSelection(curSelIndex);

                        MenuManager.Instance.ClosePopup();
                        changingControls = false;

                        GameEngine.Instance.WriteOptionsToGameConfig();
                    }
                }
                return true;
            }
            else
            {
                return base.HandleInput();
            }
        }

        OptionToggle tickerEnableToggle;
        OptionToggle resolutionToggle;

        /// <summary>
        /// Advances credits, the logo fade, the background pulse and both panels, slides entries
        /// back to their origins when requested, and then does mouse picking against whichever
        /// collision map matches the open panel.
        /// </summary>
        public override void Update()
        {
            if (credits.isShowing)
            {
                // Credits.Update returning true hides the credits in the same frame.
                if (credits.Update())
                {
                    credits.Hide();
                }
            }

            // GetSpeedOffset scales every per-frame step here, so fades and slides are tied to
            // that offset rather than to the raw frame count.
            logoAlpha += 0.035f * GameEngine.GetSpeedOffset();
            if (logoAlpha > 1.0f)
            {
                logoAlpha = 1.0f;
            }

            if (bgLightFadeIn)
            {
                bgLightAlpha += 0.003f * GameEngine.GetSpeedOffset();
                if (bgLightAlpha > 0.7f)
                {
                    bgLightFadeIn = false;
                }
            }
            else
            {
                bgLightAlpha -= 0.003f * GameEngine.GetSpeedOffset();
                if (bgLightAlpha < 0.45f)
                {
                    bgLightFadeIn = true;
                }
            }

            // Panels are updated every frame once built, whether or not they are open.
            if (optionsExpanded != null)
            {
                optionsExpanded.Update();
            }

            if (medalsExpanded != null)
            {
                medalsExpanded.Update();
            }

			// Moves each entry 10 units per frame, scaled, toward its recorded origin until it is
			// within 10 units, then snaps it there. For example, an entry at Y 260 with origin 200
			// steps to 250, 240 and so on until it reaches 210, and is then set to 200. Once any
			// entry still needs to move, reachedAllEndPos stays false for the rest of the loop, so
			// later entries that are already in range are snapped and then offset by zero.
			if (movingMenuItems)
			{
				if (menuItemLocationOrigins != null)
				{
					bool reachedAllEndPos = true;

					for (int mIt = 0; mIt < menuItems.Count; mIt++)
					{
						float updateDist = 0.0f;
						if (menuItems[mIt].GetPosition().Y > menuItemLocationOrigins[mIt].Y + 10)
						{
							updateDist = -10.0f * GameEngine.GetSpeedOffset();
							reachedAllEndPos = false;
						}
						else if (menuItems[mIt].GetPosition().Y < menuItemLocationOrigins[mIt].Y - 10)
						{
							updateDist = 10.0f * GameEngine.GetSpeedOffset();
							reachedAllEndPos = false;
						}
						else
						{
							menuItems[mIt].SetPosition(menuItemLocationOrigins[mIt]);
						}
						if (!reachedAllEndPos)
						{
							menuItems[mIt].SetPosition(menuItems[mIt].GetPosition() + new Vector2(0, updateDist));
						}
					}

					if (reachedAllEndPos)
					{
						movingMenuItems = false;
					}
				}
			}

			// Picking is skipped while the friends display has focus, and a click on the credits
			// hotspot takes precedence over the menu maps.
			if (Game1.MOUSE_ENABLED)
			{
				if (!MenuManager.Instance.friendsOnlineDisplay.hasFocus)
				{
					// The hotspot rectangle starts at the point where the small logo is drawn in
					// Draw, (1200, 610).
					if (Game1.MOUSE_LEFT_JUST_CLICKED && SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle(1200, 610, 75, 50)))
					{
						credits.Show();
					}
					else
					{
						if (optionsExpanded != null && optionsExpanded.GetExpandedOut())
						{
							// The panel map sits lower or higher for each aspect ratio: 16x9 keeps
							// -5, 16x10 uses -11 and 4x3 uses -27, so on 4x3 the map's top edge is
							// at Y 37.
							float yOff = -5;
                            switch (Program.game.Res.Mode)
                            {
                                case ScreenMode.Res16x10:
                                    {
										yOff = -11;
                                        break;
                                    }
                                case ScreenMode.Res4x3:
                                    {
										yOff = -27;
                                        break;
                                    }
                            }

							Vector2 optionsPosition = new Vector2(722, 64 + yOff);

							Sprite menuCOLMap = MediaManager.Instance.ContentList[menuOptionsCollisionMapIndex].spriteContainer;

							// The whole collision texture is copied into a colour array so the
							// pixel under the cursor can be indexed directly.
							Texture2D lightTex = menuCOLMap.GetTexture();
							Color[] colors = new Color[lightTex.Width * lightTex.Height];
							lightTex.GetData<Color>(colors);

							// The cursor is converted to map-local coordinates and then to a
							// row-major index: with the map at (722, 175) and a texture width of
							// 336, a cursor at (800, 200) gives x 78, y 25 and index 25 * 336 + 78
							// = 8478.
							int x = ((int)Game1.mousePosition.X - (int)optionsPosition.X);
							int y = ((int)Game1.mousePosition.Y - (int)optionsPosition.Y);
							int idx = y * lightTex.Width + x;

							// The strict greater-than checks mean the map's top row and left
							// column never register a hit.
							if (x > 0 && x < menuCOLMap.getWidth() && y > 0 && y < menuCOLMap.getHeight() && idx < colors.Length && idx >= 0)
							{
								for (int c = 0; c < menuOptionsColors.Length; c++)
								{
									// A hit above index 3 selects panel entry c - 4, keeps
									// curSelection on the options entry, and a click confirms it
									// inside the panel. Index 3 moves the selection to entry 4,
									// and 0 to 2 move it to the entry with the same number. For
									// every match, a click also calls ConfirmButtonPressed.
									if (colors[idx] == menuOptionsColors[c])
									{
										// arrow options
										if (c > 3)
										{
											if (Game1.MouseMoved)
											{
												if (optionsExpanded.SetSelection(c - 4))
												{
													SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.SWITCH_LEVEL);
                                                    
												}
												// Focus stays on the options entry, so
												// GetIsOptionExpandedInFocus keeps returning true.
												curSelection = optionsIndex;
											}

											if (GameEngine.leftMouseClicked)
											{
												optionsExpanded.ConfirmPressed();
											}
										}
										// buttons
										else if (c == 3)
										{
											if (Game1.MouseMoved)
											{
												if (curSelection != 4)
												{
													curSelection = 4;
													SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.SWITCH_LEVEL);
												}
											}
										}
										else
										{
											if (Game1.MouseMoved)
											{
												if (curSelection != c)
												{
													curSelection = c;
													SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.SWITCH_LEVEL);
												}
											}
										}

										if (GameEngine.leftMouseClicked)
										{
											MenuManager.Instance.ConfirmButtonPressed();
										}
									}
								}
							}
						}
						else
						{
							// With no panel open, the main-menu map sits at a fixed position for
							// every resolution.
							Vector2 optionsPosition = new Vector2(722, 175); 

							Sprite menuCOLMap = MediaManager.Instance.ContentList[menuCollisionMapIndex].spriteContainer;

							Texture2D lightTex = menuCOLMap.GetTexture();
							Color[] colors = new Color[lightTex.Width * lightTex.Height];
							lightTex.GetData<Color>(colors);

							int x = ((int)Game1.mousePosition.X - (int)optionsPosition.X);
							int y = ((int)Game1.mousePosition.Y - (int)optionsPosition.Y);
							int idx = y * lightTex.Width + x;

							if (x > 0 && x < menuCOLMap.getWidth() && y > 0 && y < menuCOLMap.getHeight() && idx < colors.Length && idx >= 0)
							{
								for (int c = 0; c < menuColors.Length; c++)
								{
									// The sound plays only when the selection actually changes, so
									// hovering over the same region stays quiet.
									if (colors[idx] == menuColors[c])
									{
										if (Game1.MouseMoved)
										{
											if (curSelection != c)
											{
												curSelection = c;
												SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.SWITCH_LEVEL);
											}
										}

										if (GameEngine.leftMouseClicked)
										{
											MenuManager.Instance.ConfirmButtonPressed();
										}
									}
								}
							}
						}
					}
				}
			}
        }

        /// <summary>
        /// Ignored while entries slide back; otherwise it opens the panel that belongs to the
        /// chosen entry's next-screen id.
        /// </summary>
        public override void Expand(int nextScreenId)
        {
            if (!movingMenuItems)
            {
                if (nextScreenId == MenuScreen.EXPANDABLE_OPTION)
                {
                    ExpandOptions();
                }
                else if (nextScreenId == MenuScreen.MEDALS_EXPANDABLE_OPTION)
                {
                    ExpandMedals();
                }
            }
        }

        /// <summary>
        /// Builds the options panel if needed and does nothing while the medals panel is busy. When
        /// Expand reports a change and the panel is WAITING, every entry is re-laid out from the
        /// first entry's old position, and the options entry reserves the panel's height plus one
        /// spacing for the entries after it.
        /// </summary>
        private void ExpandOptions()
        {
            SetupExpandedOptions();
            if (medalsExpanded != null && medalsExpanded.GetIsInputDisabled())
            {
                return;
            }

            if (optionsExpanded.Expand())
            {
                // Layout example with the first entry at Y 200, a panel height of 300 and a
                // spacing of 60: entries 0 to 2 land at 18, 78 and 138, the options entry (index
                // 3) at 198, and entry 4 at 18 + 360 + 180 = 558.
                Vector2 firstItemPosition = menuItems[0].GetPosition();

                int optionsSpacing = (int)Program.game.Res.MenuSpacing3D;
                
                int numNormalOptions = 0;
                int expandYOffset = 0;
                for (int i = 0; i < menuItems.Count; i++)
                {
                    if (optionsExpanded.GetState() == MenuItem.ITEM_STATE.WAITING)
                    { 
                        menuItems[i].SetPosition(new Vector2(firstItemPosition.X, firstItemPosition.Y - 32 - optionsExpanded.GetSize().Y / 2 + expandYOffset + (numNormalOptions * optionsSpacing)));
                        if (menuItems[i].GetNextScreenID() != MenuScreen.EXPANDABLE_OPTION)
                        {
                            numNormalOptions++;
                        }
                        else
                        {
                            expandYOffset += (int)optionsExpanded.GetSize().Y + optionsSpacing;
                        }
                    }
                }
            }
        }

        public override void ResetMenuItemsPosition()
        {
			// Update performs the slide-back and clears this flag when every entry is in place.
			movingMenuItems = true;
        }

        /// <summary>
        /// Mirrors ExpandOptions for the medals panel, except that there is no extra 32-unit lift
        /// and layout happens only while the panel is not yet open.
        /// </summary>
        private void ExpandMedals()
        {
            SetupAchievements();
            if (optionsExpanded != null && optionsExpanded.GetIsInputDisabled())
            {
                return;
            }

            if (medalsExpanded.Expand())
            {
                Vector2 firstItemPosition = menuItems[0].GetPosition();

                int optionsSpacing = (int)Program.game.Res.MenuSpacing3D;

                int numNormalOptions = 0;
                int expandYOffset = 0;
                for (int i = 0; i < menuItems.Count; i++)
                {
                    if (medalsExpanded.GetState() == MenuItem.ITEM_STATE.WAITING && !medalsExpanded.GetExpandedOut())
                    {
                        menuItems[i].SetPosition(new Vector2(firstItemPosition.X, firstItemPosition.Y - medalsExpanded.GetSize().Y / 2 + expandYOffset + (numNormalOptions * optionsSpacing)));
                        if (menuItems[i].GetNextScreenID() != MenuScreen.MEDALS_EXPANDABLE_OPTION)
                        {
                            numNormalOptions++;
                        }
                        else
                        {
                            expandYOffset += (int)medalsExpanded.GetSize().Y + optionsSpacing;
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Entries and panels are drawn first into rTarg, which is exposed as
		/// menuItemsTextureTarget. The backdrop, logos and credits are then drawn on the bloom
		/// frame target in a new batch that is still open when the method returns.
		/// </summary>
		public override void Draw(SpriteBatch sb)
		{
			Program.game.GraphicsDevice.SetRenderTarget(rTarg);
			// Clearing to opaque black means anything not covered by an entry or panel is black in
			// the menu texture.
			Program.game.GraphicsDevice.Clear(new Color(Color.Black, 1));

			if (!credits.isShowing)
			{
				for (int i = 0; i < menuItems.Count; i++)
				{
					// While a panel is WAITING, its own menu entry is skipped because the panel is
					// drawn in its place.
					if (optionsExpanded != null && optionsExpanded.GetState() == MenuItem.ITEM_STATE.WAITING && menuItems[i].GetNextScreenID() == MenuScreen.EXPANDABLE_OPTION)
					{
						continue;
					}

					if (medalsExpanded != null && medalsExpanded.GetState() == MenuItem.ITEM_STATE.WAITING && menuItems[i].GetNextScreenID() == MenuScreen.MEDALS_EXPANDABLE_OPTION)
					{
						continue;
					}

					bool highlighted = (curSelection == i);
					menuItems[i].Draw(sb, highlighted);

					// draw notification number of pending challenges
					if (i == 1 && ProfileManager.Instance.GetNumPendingChallenges() > 0)
					{
						// The pending-challenge badge is attached to entry 1 and shown only when
						// the count is above zero.
						Vector2 pos = menuItems[i].GetPosition();
						MediaManager.Instance.ContentList[numChallengesBG].spriteContainer.Draw(Program.game.SpriteBatch,
																								new Vector2(pos.X + 403, pos.Y + 5),
																								Color.White, 0.0f, Vector2.Zero, 1.0f);
						pendingChallengesFont.DrawString((int)pos.X + 332, (int)pos.Y + 14, ProfileManager.Instance.GetNumPendingChallenges().ToString());
					}
				}

				if (optionsExpanded != null)
				{
					optionsExpanded.Draw();
				}

				if (medalsExpanded != null)
				{
					medalsExpanded.Draw();
				}
			}

			// Ending the batch here flushes the queued entry sprites into rTarg before the render
			// target is switched.
			Program.game.SpriteBatch.End();

			Program.game.GraphicsDevice.SetRenderTarget(Program.game.bloom.FrameTarget);
			if (rTarg != null)
			{
				menuItemsTextureTarget = rTarg;
			}

			// Drawn in order: background, clouds, ribbon, the fading title logo, the floor filler,
			// the small logo that doubles as the credits hotspot, and then the credits panel.
			Program.game.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, transformMatrix: Program.game.Res.Scale);
			Sprite spr = MediaManager.Instance.ContentList[spriteIdx].spriteContainer;
			spr.DrawMenuBackground(sb);
			MenuManager.Instance.DrawClouds();
			MenuManager.Instance.DrawRibbon();
			spr = MediaManager.Instance.ContentList[rdLogo].spriteContainer;
			spr.Draw(sb, new Vector2(53, 37), new Color(Color.White, logoAlpha), 0.0f, Vector2.Zero, 1.0f);

			spr = MediaManager.Instance.ContentList[menuBackgroundFloor].spriteContainer;
			spr.Draw(sb, Vector2.Zero, Color.White, 0.0f, Vector2.Zero, 1.0f);

			spr = MediaManager.Instance.ContentList[solsaFenLogo].spriteContainer;
			// Uses the same logoAlpha as the title logo, so both fade in together.
			spr.Draw(sb, new Vector2(1200, 610), new Color(Color.White, logoAlpha), 0.0f, Vector2.Zero, 1.0f);

			// credits
			if (credits.isShowing)
			{
				spr = MediaManager.Instance.ContentList[creditsBG].spriteContainer;
				spr.Draw(sb, new Vector2(766, 120), Color.White, 0.0f, Vector2.Zero, new Vector2(1.0f, 1.0f));

				List<string> names = credits.GetCurrentNames();
				// Credit text uses currentAlpha from Credits, so the category and names fade with
				// the credits' own timing.
				TextDrawer.DrawText(sb, Font.ArialBlack14, credits.GetCurrentCategory(), new Rectangle(800, 180, 400, 200), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, new Color(Color.White, credits.currentAlpha));

				for (int i = 0; i < names.Count; ++i)
				{
					// Names are spaced 50 units apart and shifted up by 20 per name to keep the
					// group roughly centred: with three names they start at Y 305, 355 and 405.
					TextDrawer.DrawText(sb, Font.Arial12, names[i], new Rectangle(800, 365 + i * 50 - (names.Count * 20), 400, 200), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, new Color(Color.White, credits.currentAlpha));
				}
			}
		}
	}
}
