/*
 * Builds the heads-up display's starting state in one pass. It loads the HUD textures, fonts and
 * character portraits through the supplied ContentManager, and derives on-screen positions and
 * panel rectangles from the back buffer and the title-safe area. It also fills the fixed label and
 * button-state tables used by the eight menu screens, plus the rank, legal-status, government and
 * tutorial text tables. Later steps read values set earlier, so statement order matters: the
 * device, font and MenuPalette must be stored before the positions measured from them. Nothing is
 * returned; every result lives in the class's fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;

namespace SpacePirates
{
    public partial class HeadsUp
    {
        /// <summary>
        /// Needs a live graphics device, because positions read its viewport and back buffer. A
        /// missing asset makes Content.Load throw a ContentLoadException, leaving every field after
        /// that point unset. Calling it again replaces the lists and arrays with new empty ones,
        /// discarding their earlier contents.
        /// </summary>
        public void Initialize(GraphicsDeviceManager gfxManager, SpriteBatch spr, SpriteFont spf, ContentManager content)
        {
            // Tutorial progress restarts here: no docking licence yet and the first slide
            // selected.
            AwardDockingLicence = false;
            CurrentTutorialSlide = 0;

            // Every Content.Load below goes through this manager. ContentManager caches assets by
            // name, so a name loaded twice yields the same Texture2D instance.
            Content = content;
            // Only deployable slots 0 to 3 and mission slots 0 to 2 get textures below; the
            // remaining slots stay null after this method.
            DeployableIcons = new Texture2D[6];
            MissionIcons = new Texture2D[9];
            // One alpha value per panel, and only panel 0 starts fully opaque.
            PanelSelectAlpha = new float[4];
            PanelSelectAlpha[0] = 1.0f;
            PanelSelectAlpha[1] = 0.0f;
            PanelSelectAlpha[2] = 0.0f;
            PanelSelectAlpha[3] = 0.0f;

            DeployableIcons[0] = Content.Load<Texture2D>(@"HUDAssets\mining droid");
            DeployableIcons[1] = Content.Load<Texture2D>(@"HUDAssets\short range teleport");
            DeployableIcons[2] = Content.Load<Texture2D>(@"HUDAssets\cloaking device");
            DeployableIcons[3] = Content.Load<Texture2D>(@"HUDAssets\plasma shroud");
            EnemyShieldIndicator = Content.Load<Texture2D>(@"HUDAssets\EnemyShieldIndicator");
            TutBackdrop = Content.Load<Texture2D>(@"HUDAssets\TutBackdrop");

            MissionIcons[0] = Content.Load<Texture2D>(@"HUDAssets\courier");
            MissionIcons[1] = Content.Load<Texture2D>(@"HUDAssets\taxi");
            MissionIcons[2] = Content.Load<Texture2D>(@"HUDAssets\hit");
            // Slots 5, 6 and 7 load the same asset name and so share one cached texture. Slot 4
            // shares MessageIcon with InfoIcons[1].
            LogIcons = new Texture2D[8];
            LogIcons[0] = Content.Load<Texture2D>(@"HUDAssets\disket");
            LogIcons[1] = Content.Load<Texture2D>(@"HUDAssets\award");
            LogIcons[2] = Content.Load<Texture2D>(@"HUDAssets\cargo");
            LogIcons[3] = Content.Load<Texture2D>(@"HUDAssets\stack of money");
            LogIcons[4] = Content.Load<Texture2D>(@"HUDAssets\MessageIcon");
            LogIcons[5] = Content.Load<Texture2D>(@"HUDAssets\HyperSpaceIcon");
            LogIcons[6] = Content.Load<Texture2D>(@"HUDAssets\HyperSpaceIcon");
            LogIcons[7] = Content.Load<Texture2D>(@"HUDAssets\HyperSpaceIcon");
            UpArrow = Content.Load<Texture2D>(@"HUDAssets\UpArrow");
            DownArrow = Content.Load<Texture2D>(@"HUDAssets\DownArrow");
            ScrollBar = Content.Load<Texture2D>(@"HUDAssets\ScrollBar");
            ScrollBarBackground = Content.Load<Texture2D>(@"HUDAssets\ScrollBarBackground");
            // Range and position all start at zero, so there is nothing to scroll until a list
            // sets max above min.
            ScrollBarStep = 0;
            ScrollBarMax = 0;
            ScrollBarMin = 0;
            ScrollBarPos = 0;
            // Both arrows start in the same dark grey.
            UpArrowColour = Color.DarkGray;
            DownArrowColour = Color.DarkGray;

            //On Screen Stuff
            CurrHBP = 0;
            // LastHBP starts at -1 while CurrHBP starts at 0, so the two begin unequal.
            LastHBP = -1;          
            CurrentReticleColour = Color.Green;
            // Four button positions, each Vector2.Zero until assigned.
            ButtonPlotPos = new Vector2[4];

            // The cargo category and count arrays share the length 15, so an index valid for one
            // is valid for the other.
            CargoCatagories = new cargoCats[15];
            MarketScreen = new List<MarketScreenRow>();

            CargoCounts = new int[15];


            PopUps = new List<FlashMessage>();
         
            // Both description tables hold 11 entries, indexes 0 to 10, filled further down.
            LegalStatusDescr = new string[11];
            RankingDescr = new string[11];

            // The order of these eight titles fixes screen numbering. Each index is the first
            // index of ControlText and the second index of ControlActive below, from 0 Status to 7
            // Game.
            MenuTitles = new string[8];
            PlayerScanner = new Scanner();
            HUDLines = new List<HLine>();
            PowerUps = new List<int>();
            CurrentShipYard = new List<shipYardUpgrades>();
            MenuTitles[0] = "Status";
            MenuTitles[1] = "Email";
            MenuTitles[2] = "Market";
            MenuTitles[3] = "Nav";
            MenuTitles[4] = "Shipyard";
            MenuTitles[5] = "Work";
            MenuTitles[6] = "Roster";
            MenuTitles[7] = "Game";

            // The device manager must be stored before PlayerScanner.Initialize, which reads its
            // GraphicsDevice on the next line.
            GfxManager = gfxManager;
            PlayerScanner.Initialize(GfxManager.GraphicsDevice);
            // spriteFont must be set here, because DockButtonTextPlotPos later measures text with
            // it.
            spriteBatch = spr;
            spriteFont = spf;

            LargeFont = Content.Load<SpriteFont>(@"HUDAssets\LargeFont");
            MediumFont = Content.Load<SpriteFont>(@"HUDAssets\MediumFont");
            SmallFont = Content.Load<SpriteFont>(@"HUDAssets\SmallFont");
            LTNav = Content.Load<Texture2D>(@"HUDAssets\LTNav");
            RTNav = Content.Load<Texture2D>(@"HUDAssets\RTNav");
            RowHighlight = Content.Load<Texture2D>(@"HUDAssets\SelectedRowHighlight");
            RadialBar = Content.Load<Texture2D>(@"HUDAssets\RadialBar");

            // The top-left is inset 64 px inside the title-safe area, but the bottom-right is 90%
            // of the back buffer and ignores the safe area. Example: a 1280x720 buffer whose safe
            // area starts at (0,0) gives (64,64) and (1152,648).
            SafeAreaTopLeft.X = GfxManager.GraphicsDevice.Viewport.TitleSafeArea.Left + 64;
            SafeAreaTopLeft.Y = GfxManager.GraphicsDevice.Viewport.TitleSafeArea.Top + 64;
            SafeAreaBottomRight.X = GfxManager.GraphicsDevice.PresentationParameters.BackBufferWidth * 0.9f;
            SafeAreaBottomRight.Y = GfxManager.GraphicsDevice.PresentationParameters.BackBufferHeight * 0.9f;
            // The integer division happens before the float store, so a 1281-wide buffer gives
            // 640, not 640.5.
            ScreenCenter.X = GfxManager.GraphicsDevice.PresentationParameters.BackBufferWidth / 2;
            ScreenCenter.Y = GfxManager.GraphicsDevice.PresentationParameters.BackBufferHeight / 2;

            //Menu Screen Plot Coords;
            ScreenOffset = 0;
            // Buffers wider than 1280 push map and pane content 256 px inward from both sides; at
            // 1280 or below the offset is zero. The rectangles below add it to their X and
            // subtract it twice from their width.
            if (GfxManager.GraphicsDevice.PresentationParameters.BackBufferWidth > 1280) ScreenOffset = 256;

            // Must load before the MS rectangles, which read its Width and Height.
            MenuPalette = Content.Load<Texture2D>(@"HUDAssets\MenuPalette");
            //32px Corners

            int edgePanel = 32;
            // Source regions inside MenuPalette: 32 px corner and edge pieces, a 64x64 background
            // tile at (100,75) and a 185x75 tab at (75,0). The right and bottom pieces track the
            // palette's size, so a resized palette keeps its corners. The top row starts at y=40,
            // and MSTop starts one pixel past the corner width.
            MSTopLeft = new Rectangle(0, 40, edgePanel, edgePanel);
            MSTopRight = new Rectangle(MenuPalette.Width - edgePanel, 40, edgePanel, edgePanel);
            MSTop = new Rectangle(edgePanel + 1, 40, edgePanel, edgePanel);
            MSBotLeft = new Rectangle(0, MenuPalette.Height - edgePanel, edgePanel, edgePanel);
            MSLeft = new Rectangle(0, 100, edgePanel, edgePanel);
            MSBotRight = new Rectangle(MenuPalette.Width - edgePanel, MenuPalette.Height - edgePanel, edgePanel, edgePanel);
            MSRight = new Rectangle(MenuPalette.Width - edgePanel, 100, edgePanel, edgePanel);
            MSBot = new Rectangle(100, MenuPalette.Height - edgePanel, edgePanel, edgePanel);
            MSBkgnd = new Rectangle(100, 75, edgePanel * 2, edgePanel * 2);
            MSTab = new Rectangle(75, 0, 185, 75);

            // The menu frame runs from the safe top-left to the 90% bottom-right. Each corner is
            // truncated to int before subtracting, so the example above gives (64,64,1088,584).
            MDisplay = new Rectangle((int)SafeAreaTopLeft.X,
                                    (int)SafeAreaTopLeft.Y,
                                    (int)SafeAreaBottomRight.X - (int)SafeAreaTopLeft.X,
                                    (int)SafeAreaBottomRight.Y - (int)SafeAreaTopLeft.Y);
            
            

            //The Basics - Combat Radar, Laser Temp / Velocity Gauges, Reticle

            //Combat Radar
            RadarBackdrop = new Texture2D(GfxManager.GraphicsDevice, 320, 128);
            // Radar positions use the 320x128 size of the blank texture created just above.
            // RadarBackdrop is later replaced by the RadarGrid asset without these being
            // recomputed. With a 1280x720 buffer the home is (640,528) and the backdrop's top-left
            // is (480,464).
            RadarHomePosition.X = GfxManager.GraphicsDevice.PresentationParameters.BackBufferWidth / 2;
            RadarHomePosition.Y = GfxManager.GraphicsDevice.PresentationParameters.BackBufferHeight - RadarBackdrop.Height * 1.5f;
            RadarBackdropPlotPosition.X = RadarHomePosition.X - RadarBackdrop.Width / 2;
            RadarBackdropPlotPosition.Y = RadarHomePosition.Y - RadarBackdrop.Height / 2;

            //Targetting Reticle
            ReticleSprite = Content.Load<Texture2D>(@"HUDAssets\LaserRet");
            // Subtracting half the sprite size turns the screen centre into the sprite's top-left,
            // so the reticle is drawn centred.
            ReticlePosition.X = (GfxManager.GraphicsDevice.PresentationParameters.BackBufferWidth / 2) - (ReticleSprite.Width / 2);
            ReticlePosition.Y = (GfxManager.GraphicsDevice.PresentationParameters.BackBufferHeight / 2) - (ReticleSprite.Height / 2);

            // The thrust indicator sits 100 px below the safe top-left.
            ThrustIndicatorPlotPosition = new Vector2(SafeAreaTopLeft.X, SafeAreaTopLeft.Y + 100);

            //Laser and Velocity Gauges;
            LaserTempDialCenter.X = (GfxManager.GraphicsDevice.PresentationParameters.BackBufferWidth / 2);
            // Both dials share one centre, 3 px above the screen centre, and the same 65 px
            // radius, so the two gauges lie on the same circle.
            LaserTempDialCenter.Y = (GfxManager.GraphicsDevice.PresentationParameters.BackBufferHeight / 2) - 3;
            LaserTempDialRadius = 65;

            VelocityDialCenter.X = (GfxManager.GraphicsDevice.PresentationParameters.BackBufferWidth / 2);
            VelocityDialCenter.Y = (GfxManager.GraphicsDevice.PresentationParameters.BackBufferHeight / 2) - 3;
            VelocityDialRadius = 65;
          
            //Main HUD Sprites

            ReticleSprite = Content.Load<Texture2D>(@"HUDAssets\LaserRet");
            // From here RadarBackdrop is the RadarGrid texture. The dock button position below
            // reads this texture's height, while the radar positions above kept the earlier
            // 320x128 size.
            RadarBackdrop = Content.Load<Texture2D>(@"HUDAssets\RadarGrid");
            ScannerBlob = Content.Load<Texture2D>(@"HUDAssets\ScannerBlob");
            ThrustBar = Content.Load<Texture2D>(@"HUDAssets\ThrustBar");

            // The missile panel loads the ShieldPanel asset, so both panels share one cached
            // texture and size. The subtraction puts the panel's bottom on the safe bottom and its
            // left edge 30 px left of the safe left.
            MissilePanel = Content.Load<Texture2D>(@"HUDAssets\ShieldPanel");
            MissileIcon = Content.Load<Texture2D>(@"HUDAssets\Missile");
            MissilePanelPlotPosition = new Vector2(SafeAreaTopLeft.X, SafeAreaBottomRight.Y);
            MissilePanelPlotPosition -= new Vector2(30, MissilePanel.Height);

            // Each offset is a point in panel pixels, and subtracting half the icon size centres
            // the icon on that point. These offsets nearly match the InfoIcon offsets on the
            // shield panel. This method does not create the missile, info and power-up arrays, so
            // they must already hold enough elements before Initialize runs.
            MissileIconPlotPosition[0] = new Vector2( 64, 136) + MissilePanelPlotPosition - new Vector2(MissileIcon.Width / 2, MissileIcon.Height / 2);
            MissileIconPlotPosition[1] = new Vector2(132,  62) + MissilePanelPlotPosition - new Vector2(MissileIcon.Width / 2, MissileIcon.Height / 2);
            MissileIconPlotPosition[2] = new Vector2(260,  62) + MissilePanelPlotPosition - new Vector2(MissileIcon.Width / 2, MissileIcon.Height / 2);
            MissileIconPlotPosition[3] = new Vector2(332, 136) + MissilePanelPlotPosition - new Vector2(MissileIcon.Width / 2, MissileIcon.Height / 2);

            // Base colours run green, yellow, red and dark grey for slots 0 to 3, while every
            // current colour starts red.
            MissileBaseColours[0] = new Color(0.0f, 1.0f, 0.0f, 1.0f);
            MissileBaseColours[1] = Color.Yellow;
            MissileBaseColours[2] = Color.Red;
            MissileBaseColours[3] = new Color(0.2f, 0.2f, 0.2f, 1);

            MissileCurrentColours[0] = Color.Red;
            MissileCurrentColours[1] = Color.Red;
            MissileCurrentColours[2] = Color.Red;
            MissileCurrentColours[3] = Color.Red;



            // The target readouts stack in 25 px rows, 105 px right of the screen centre.
            InfoScreenPlotPos = ScreenCenter;
            TargetNamePlotPos = InfoScreenPlotPos + new Vector2(105, 0);
            TargetRangePlotPos = InfoScreenPlotPos + new Vector2(105, 25);
            TargetValuePlotPos = InfoScreenPlotPos + new Vector2(105, 50);
            TargetInfoPlotPos = InfoScreenPlotPos + new Vector2(105, 75);

            // The target display starts fully transparent, with a negative fade step.
            TargetDisplayFadeStep = -0.1f;
            TargetDisplayFadeLevel = 0.0f;

            ShieldPanel = Content.Load<Texture2D>(@"HUDAssets\ShieldPanel");
            // The shield panel's bottom sits on the safe bottom, and its right edge extends 30 px
            // past the safe right. This mirrors the missile panel's 30 px overhang on the left.
            ShieldPanelPlotPos = SafeAreaBottomRight - new Vector2(ShieldPanel.Width - 30, ShieldPanel.Height);

            ShieldMap = Content.Load<Texture2D>(@"HUDAssets\ShieldMap");
            ShieldBar = Content.Load<Texture2D>(@"HUDAssets\ShieldBar");
            // The shield map is offset (136,88) into the panel.
            ShieldMapPlotPos = ShieldPanelPlotPos + new Vector2(136, 88);

            // Cash text is placed at the panel's horizontal midpoint (integer half width), 105 px
            // down.
            CashTextPlotPos = ShieldPanelPlotPos + new Vector2(ShieldPanel.Width / 2, 105);

            HUDPlotPos = SafeAreaTopLeft;

            // MessageIcon and HyperSpaceIcon are the same cached textures already held in
            // LogIcons.
            InfoIcons[0] = Content.Load<Texture2D>(@"HUDAssets\HomeIcon");
            InfoIcons[1] = Content.Load<Texture2D>(@"HUDAssets\MessageIcon");
            InfoIcons[2] = Content.Load<Texture2D>(@"HUDAssets\HUDIconSheet");
            InfoIcons[3] = Content.Load<Texture2D>(@"HUDAssets\HyperSpaceIcon");

            IconHighlight = Content.Load<Texture2D>(@"HUDAssets\IconSelectRing");
                    
            // All four positions are centred using InfoIcons[0]'s size, so they come out centred
            // only while the four icons share that size.
            InfoIconPlotPosition[0] = new Vector2( 65, 133) + ShieldPanelPlotPos - new Vector2( InfoIcons[0].Width / 2, InfoIcons[0].Height / 2);
            InfoIconPlotPosition[1] = new Vector2(133,  63) + ShieldPanelPlotPos - new Vector2( InfoIcons[0].Width / 2, InfoIcons[0].Height / 2);
            InfoIconPlotPosition[2] = new Vector2(260,  63) + ShieldPanelPlotPos - new Vector2( InfoIcons[0].Width / 2, InfoIcons[0].Height / 2);
            InfoIconPlotPosition[3] = new Vector2(332, 135) + ShieldPanelPlotPos - new Vector2( InfoIcons[0].Width / 2, InfoIcons[0].Height / 2);

            ButtonX = Content.Load<Texture2D>(@"HUDAssets\ButtonX");
            ButtonA = Content.Load<Texture2D>(@"HUDAssets\ButtonA");
            ButtonY = Content.Load<Texture2D>(@"HUDAssets\ButtonY");
            ButtonB = Content.Load<Texture2D>(@"HUDAssets\ButtonB");
            StickLEFT = Content.Load<Texture2D>(@"HUDAssets\StickLEFT");
            StickRIGHT = Content.Load<Texture2D>(@"HUDAssets\StickRIGHT");
            // LockButton holds the same texture reference as ButtonX. Its position is the missile
            // panel's top-left plus half the panel size, minus half the button size, which centres
            // the button on the panel.
            LockButton = ButtonX;
            LockButtonPlotPos = MissilePanelPlotPosition + new Vector2(MissilePanel.Width / 2, MissilePanel.Height / 2);
            LockButtonPlotPos -= new Vector2(LockButton.Width / 2, LockButton.Height / 2);
            // The lock button starts fully faded out.
            LockButtonFade = 0.0f;            
            DockButton = Content.Load<Texture2D>(@"HUDAssets\ButtonStart");
            // The icon sits above the radar home by the RadarGrid height divided by 0.75; a 96 px
            // grid would give 128 px. It is then shifted left by half its width so it is centred
            // over the radar. Dividing the int height by a float keeps the fraction.
            DockButtonIconPlotPos = RadarHomePosition - (new Vector2(0, RadarBackdrop.Height / 0.75f) + new Vector2(DockButton.Width / 2, 0));
            // The "Press " prompt starts its own measured width to the left of the icon, so the
            // text ends where the icon begins, 12 px lower.
            DockButtonTextPlotPos = DockButtonIconPlotPos + new Vector2(-spriteFont.MeasureString("Press ").X, 12);

            PowerUpTile = Content.Load<Texture2D>(@"HUDAssets\PowerUpTile");
            ActivePowerUpFrame = Content.Load<Texture2D>(@"HUDAssets\ActivePowerUpFrame");
            PowerUpIcons[0] = Content.Load<Texture2D>(@"HUDAssets\MissileRestockPowerUpIcon");
            PowerUpIcons[1] = Content.Load<Texture2D>(@"HUDAssets\LaserIncreasePowerUpIcon");
            PowerUpIcons[2] = Content.Load<Texture2D>(@"HUDAssets\CargoTeleportPowerUpIcon");
    
            // Power-ups run along the very top edge (y = 0), aligned with the safe left.
            PowerUpPlotPos = new Vector2(SafeAreaTopLeft.X, 0);

            ActivePowerUp = 0;


            // Legal statuses are ordered from the most lawful at 0 to the most hunted at 10, with
            // "Lawful Citizen" at 4.
            LegalStatusDescr[0] = "Enforcer";
            LegalStatusDescr[1] = "Agent";
            LegalStatusDescr[2] = "Collaborator";
            LegalStatusDescr[3] = "Informant";
            LegalStatusDescr[4] = "Lawful Citizen";
            LegalStatusDescr[5] = "Offender";
            LegalStatusDescr[6] = "Wanted";
            LegalStatusDescr[7] = "Villain";
            LegalStatusDescr[8] = "Most Wanted";
            LegalStatusDescr[9] = "Assasination Target";
            LegalStatusDescr[10] = "Public Enemy Number One";

            // Combat rankings rise in order from index 0 to 10.
            RankingDescr[0] = "Harmless";            
            RankingDescr[1] = "Mostly Harmless";
            RankingDescr[2] = "Mediocre";
            RankingDescr[3] = "Scavenger";
            RankingDescr[4] = "Plunderer";
            RankingDescr[5] = "Sure Shot";
            RankingDescr[6] = "Approach with Caution";
            RankingDescr[7] = "Harrier";
            RankingDescr[8] = "Murderous";
            RankingDescr[9] = "Deadly";
            RankingDescr[10] = "Arch-Privateer";

            // The backdrop is inset 32 px at the top and left, but its size drops by only 32. Its
            // right and bottom edges therefore coincide with MDisplay's, under the right and
            // bottom frame pieces.
            BackDropPlotPos = new Rectangle(MDisplay.X + edgePanel,
                                            MDisplay.Y + edgePanel, 
                                            MDisplay.Width - edgePanel, 
                                            MDisplay.Height - edgePanel);
                                            
            // Screen-side destination rectangles for the four 32 px frame corners inside MDisplay.
            // With MDisplay at (64,64,1088,584), TL is (64,64), TR (1120,64), BL (64,616) and BR
            // (1120,616).
            TLPlotPos = new Rectangle(MDisplay.X, 
                                      MDisplay.Y, 
                                      edgePanel, edgePanel);
            
            TRPlotPos = new Rectangle(MDisplay.X + MDisplay.Width - edgePanel, 
                                      MDisplay.Y, 
                                      edgePanel, edgePanel);
            
            BLPlotPos = new Rectangle(MDisplay.X, 
                                      MDisplay.Y + MDisplay.Height - edgePanel, 
                                      edgePanel, edgePanel);
            
            BRPlotPos = new Rectangle(MDisplay.X + MDisplay.Width - edgePanel,
                                MDisplay.Y + MDisplay.Height - edgePanel,
                                edgePanel, edgePanel);

            // Rectangle is a struct, so TopEdge1 is a copy. It is moved past the top-left corner
            // and stretched to the top-right corner, giving MDisplay.Width - 64, or 1024 in the
            // example. BotEdge copies it and drops to the bottom corner row.
            TopEdge1 = TLPlotPos;
            TopEdge1.X += edgePanel;
            TopEdge1.Width = TRPlotPos.X - (TLPlotPos.X + edgePanel);

            BotEdge = TopEdge1;
            BotEdge.Y = BLPlotPos.Y;

            // The side edges run MDisplay's full height and overlap the corners.
            LeftEdge = new Rectangle(MDisplay.X, 
                                     MDisplay.Y, 
                                     edgePanel, MDisplay.Height);
            
            RightEdge = new Rectangle(MDisplay.X + MDisplay.Width - edgePanel, 
                                      MDisplay.Y, 
                                      edgePanel, MDisplay.Height);

            // Six control slots are spaced at one sixth of the corner-to-corner distance,
            // MDisplay.Width - 32. Example: 1056 / 6 = 176, so slots sit at x = 128, 304, 480,
            // 656, 832 and 1008, each one ButtonA height above the bottom corner row.
            int LineLenth = TRPlotPos.X - TLPlotPos.X;
            int ButtonSpacing = LineLenth / 6;

            MenuControls = new Vector2[6];
            for (int i = 0; i < 6; i++) MenuControls[i] = new Vector2(TLPlotPos.X + 64 + (i * ButtonSpacing), BLPlotPos.Y - ButtonA.Height);

            // ControlText is indexed [screen, sub-screen, slot] and ControlActive [set, screen,
            // sub-screen, slot]. Screen follows MenuTitles and slot follows MenuControls. Entries
            // not assigned below keep their defaults, null text and false flags, as with every
            // Market sub-screen past 0.
            ControlText = new string[8, 4, 6];
            ControlActive = new bool[2, 8, 4, 6];

            //Status Control States
            ControlText[0, 0, 0] = "Handbook";
            // Status has four sub-screens, 0 to 3. On sub-screens 0 and 3, slots 3 and 4 are blank
            // and disabled; on 1 and 2, slot 4 is enabled for selection.
            ControlText[0, 0, 1] = "View Log";
            ControlText[0, 0, 2] = "Stats";
            ControlText[0, 0, 3] = " ";
            ControlText[0, 0, 4] = " ";
            ControlText[0, 0, 5] = "Click to exit";

            ControlActive[0, 0, 0, 0] = true;
            ControlActive[0, 0, 0, 1] = true;
            ControlActive[0, 0, 0, 2] = true;
            ControlActive[0, 0, 0, 3] = false;
            ControlActive[0, 0, 0, 4] = false;
            ControlActive[0, 0, 0, 5] = true;

            // Both flag sets are identical across every Status sub-screen.
            ControlActive[1, 0, 0, 0] = true;
            ControlActive[1, 0, 0, 1] = true;
            ControlActive[1, 0, 0, 2] = true;
            ControlActive[1, 0, 0, 3] = false;
            ControlActive[1, 0, 0, 4] = false;
            ControlActive[1, 0, 0, 5] = true;

            // On sub-screens 1, 2 and 3, one of the three labels shown on sub-screen 0 is swapped
            // for "General": slot 1 here, slot 0 on sub-screen 2 and slot 2 on sub-screen 3.
            ControlText[0, 1, 0] = "Handbook";
            ControlText[0, 1, 1] = "General";
            ControlText[0, 1, 2] = "Stats";
            ControlText[0, 1, 3] = " ";
            ControlText[0, 1, 4] = "Select entry";
            ControlText[0, 1, 5] = "Click to exit";

            ControlActive[0, 0, 1, 0] = true;
            ControlActive[0, 0, 1, 1] = true;
            ControlActive[0, 0, 1, 2] = true;
            ControlActive[0, 0, 1, 3] = false;
            ControlActive[0, 0, 1, 4] = true;
            ControlActive[0, 0, 1, 5] = true;

            ControlActive[1, 0, 1, 0] = true;
            ControlActive[1, 0, 1, 1] = true;
            ControlActive[1, 0, 1, 2] = true;
            ControlActive[1, 0, 1, 3] = false;
            ControlActive[1, 0, 1, 4] = true;
            ControlActive[1, 0, 1, 5] = true;

            ControlText[0, 2, 0] = "General";
            ControlText[0, 2, 1] = "View Log";
            ControlText[0, 2, 2] = "Stats";
            ControlText[0, 2, 3] = " ";
            ControlText[0, 2, 4] = "Select Page";
            ControlText[0, 2, 5] = "Click to exit";

            ControlActive[0, 0, 2, 0] = true;
            ControlActive[0, 0, 2, 1] = true;
            ControlActive[0, 0, 2, 2] = true;
            ControlActive[0, 0, 2, 3] = false;
            ControlActive[0, 0, 2, 4] = true;
            ControlActive[0, 0, 2, 5] = true;

            ControlActive[1, 0, 2, 0] = true;
            ControlActive[1, 0, 2, 1] = true;
            ControlActive[1, 0, 2, 2] = true;
            ControlActive[1, 0, 2, 3] = false;
            ControlActive[1, 0, 2, 4] = true;
            ControlActive[1, 0, 2, 5] = true;

            ControlText[0, 3, 0] = "Handbook";
            ControlText[0, 3, 1] = "View Log";
            ControlText[0, 3, 2] = "General";
            ControlText[0, 3, 3] = " ";
            ControlText[0, 3, 4] = " ";
            ControlText[0, 3, 5] = "Click to exit";

            ControlActive[0, 0, 3, 0] = true;
            ControlActive[0, 0, 3, 1] = true;
            ControlActive[0, 0, 3, 2] = true;
            ControlActive[0, 0, 3, 3] = false;
            ControlActive[0, 0, 3, 4] = false;
            ControlActive[0, 0, 3, 5] = true;

            ControlActive[1, 0, 3, 0] = true;
            ControlActive[1, 0, 3, 1] = true;
            ControlActive[1, 0, 3, 2] = true;
            ControlActive[1, 0, 3, 3] = false;
            ControlActive[1, 0, 3, 4] = false;
            ControlActive[1, 0, 3, 5] = true;

            //Message Control States

            ControlText[1, 0, 0] = "Mark as read";
            // Only Message sub-screen 0 has live controls. Sub-screens 1 and 2 have blank labels
            // and every slot disabled in both sets.
            ControlText[1, 0, 1] = "Reply";
            ControlText[1, 0, 2] = "Delete";
            ControlText[1, 0, 3] = " ";
            ControlText[1, 0, 4] = "Select Mail";
            ControlText[1, 0, 5] = "Click to exit";

            ControlActive[0, 1, 0, 0] = true;
            ControlActive[0, 1, 0, 1] = true;
            ControlActive[0, 1, 0, 2] = true;
            ControlActive[0, 1, 0, 3] = false;
            ControlActive[0, 1, 0, 4] = true;
            ControlActive[0, 1, 0, 5] = true;

            ControlActive[1, 1, 0, 0] = true;
            ControlActive[1, 1, 0, 1] = true;
            ControlActive[1, 1, 0, 2] = true;
            ControlActive[1, 1, 0, 3] = false;
            ControlActive[1, 1, 0, 4] = true;
            ControlActive[1, 1, 0, 5] = true;

            ControlText[1, 1, 0] = " ";
            ControlText[1, 1, 1] = " ";
            ControlText[1, 1, 2] = " ";
            ControlText[1, 1, 3] = " ";
            ControlText[1, 1, 4] = " ";
            ControlText[1, 1, 5] = " ";

            ControlActive[0, 1, 1, 0] = false;
            ControlActive[0, 1, 1, 1] = false;
            ControlActive[0, 1, 1, 2] = false;
            ControlActive[0, 1, 1, 3] = false;
            ControlActive[0, 1, 1, 4] = false;
            ControlActive[0, 1, 1, 5] = false;

            ControlActive[1, 1, 1, 0] = false;
            ControlActive[1, 1, 1, 1] = false;
            ControlActive[1, 1, 1, 2] = false;
            ControlActive[1, 1, 1, 3] = false;
            ControlActive[1, 1, 1, 4] = false;
            ControlActive[1, 1, 1, 5] = false;

            ControlText[1, 2, 0] = " ";
            ControlText[1, 2, 1] = " ";
            ControlText[1, 2, 2] = " ";
            ControlText[1, 2, 3] = " ";
            ControlText[1, 2, 4] = " ";
            ControlText[1, 2, 5] = " ";

            ControlActive[0, 1, 2, 0] = false;
            ControlActive[0, 1, 2, 1] = false;
            ControlActive[0, 1, 2, 2] = false;
            ControlActive[0, 1, 2, 3] = false;
            ControlActive[0, 1, 2, 4] = false;
            ControlActive[0, 1, 2, 5] = false;

            ControlActive[1, 1, 2, 0] = false;
            ControlActive[1, 1, 2, 1] = false;
            ControlActive[1, 1, 2, 2] = false;
            ControlActive[1, 1, 2, 3] = false;
            ControlActive[1, 1, 2, 4] = false;
            ControlActive[1, 1, 2, 5] = false;

            //Market Control States           

            ControlText[2, 0, 0] = "Buy 1";
            // In set 1 the Market disables both buy and sell pairs and also the exit slot 5,
            // leaving only slot 4 active. In set 0 all six slots are enabled.
            ControlText[2, 0, 1] = "Sell 1";
            ControlText[2, 0, 2] = "Buy Max";
            ControlText[2, 0, 3] = "Sell Max";
            ControlText[2, 0, 4] = "Select item";
            ControlText[2, 0, 5] = "Click to exit";

            ControlActive[0, 2, 0, 0] = true;
            ControlActive[0, 2, 0, 1] = true;
            ControlActive[0, 2, 0, 2] = true;
            ControlActive[0, 2, 0, 3] = true;
            ControlActive[0, 2, 0, 4] = true;
            ControlActive[0, 2, 0, 5] = true;

            ControlActive[1, 2, 0, 0] = false;
            ControlActive[1, 2, 0, 1] = false;
            ControlActive[1, 2, 0, 2] = false;
            ControlActive[1, 2, 0, 3] = false;
            ControlActive[1, 2, 0, 4] = true;
            ControlActive[1, 2, 0, 5] = false;      
           
            //Nav Control States

            ControlText[3, 0, 0] = "Set Destination";
            // Nav sub-screens switch between maps. Sub-screen 0 offers "Large Map" in slot 2,
            // sub-screen 1 offers "Main Map" in slot 1 and "Large Map" in slot 2, and sub-screen 2
            // offers "Main Map" in slot 2. Only sub-screen 0 labels slot 5 "Zoom / exit".
            ControlText[3, 0, 1] = " ";
            ControlText[3, 0, 2] = "Large Map";
            ControlText[3, 0, 3] = " ";
            ControlText[3, 0, 4] = "Navigate";
            ControlText[3, 0, 5] = "Zoom / exit";

            ControlActive[0, 3, 0, 0] = true;
            ControlActive[0, 3, 0, 1] = false;
            ControlActive[0, 3, 0, 2] = true;
            ControlActive[0, 3, 0, 3] = false;
            ControlActive[0, 3, 0, 4] = true;
            ControlActive[0, 3, 0, 5] = true;

            ControlActive[1, 3, 0, 0] = true;
            ControlActive[1, 3, 0, 1] = false;
            ControlActive[1, 3, 0, 2] = true;
            ControlActive[1, 3, 0, 3] = false;
            ControlActive[1, 3, 0, 4] = true;
            ControlActive[1, 3, 0, 5] = true;

            ControlText[3, 1, 0] = " ";
            ControlText[3, 1, 1] = "Main Map";
            ControlText[3, 1, 2] = "Large Map";
            ControlText[3, 1, 3] = " ";
            ControlText[3, 1, 4] = "Navigate";
            ControlText[3, 1, 5] = "Click to exit";

            ControlActive[0, 3, 1, 0] = false;
            ControlActive[0, 3, 1, 1] = true;
            ControlActive[0, 3, 1, 2] = true;
            ControlActive[0, 3, 1, 3] = false;
            ControlActive[0, 3, 1, 4] = true;
            ControlActive[0, 3, 1, 5] = true;

            ControlActive[1, 3, 1, 0] = false;
            ControlActive[1, 3, 1, 1] = true;
            ControlActive[1, 3, 1, 2] = true;
            ControlActive[1, 3, 1, 3] = false;
            ControlActive[1, 3, 1, 4] = true;
            ControlActive[1, 3, 1, 5] = true;

            ControlText[3, 2, 0] = " ";
            ControlText[3, 2, 1] = " ";
            ControlText[3, 2, 2] = "Main Map";
            ControlText[3, 2, 3] = " ";
            ControlText[3, 2, 4] = "Navigate";
            ControlText[3, 2, 5] = "Click to exit";           

            ControlActive[0, 3, 2, 0] = false;
            ControlActive[0, 3, 2, 1] = false;
            ControlActive[0, 3, 2, 2] = true;
            ControlActive[0, 3, 2, 3] = false;
            ControlActive[0, 3, 2, 4] = true;
            ControlActive[0, 3, 2, 5] = true;

            ControlActive[1, 3, 2, 0] = false;
            ControlActive[1, 3, 2, 1] = false;
            ControlActive[1, 3, 2, 2] = true;
            ControlActive[1, 3, 2, 3] = false;
            ControlActive[1, 3, 2, 4] = true;
            ControlActive[1, 3, 2, 5] = true;

            ControlText[3, 3, 0] = " ";
            ControlText[3, 3, 1] = " ";
            ControlText[3, 3, 2] = " ";
            ControlText[3, 3, 3] = " ";
            ControlText[3, 3, 4] = " ";
            ControlText[3, 3, 5] = " ";          

            ControlActive[0, 3, 3, 0] = false;
            ControlActive[0, 3, 3, 1] = false;
            ControlActive[0, 3, 3, 2] = false;
            ControlActive[0, 3, 3, 3] = false;
            ControlActive[0, 3, 3, 4] = false;
            ControlActive[0, 3, 3, 5] = false;

            // Sub-screen 3 has only blank labels, yet set 1 enables its slot 0 while set 0 leaves
            // all six slots off.
            ControlActive[1, 3, 3, 0] = true;
            ControlActive[1, 3, 3, 1] = false;
            ControlActive[1, 3, 3, 2] = false;
            ControlActive[1, 3, 3, 3] = false;
            ControlActive[1, 3, 3, 4] = false;
            ControlActive[1, 3, 3, 5] = false;

            //Shipyard Control States

            ControlText[4, 0, 0] = "Buy Upgrade";
            // In set 1 only slot 0, "Buy Upgrade", is turned off on Shipyard sub-screen 0. The two
            // sub-screens link to each other through slot 1 ("Ship Status" and "Shipyard").
            ControlText[4, 0, 1] = "Ship Status";
            ControlText[4, 0, 2] = " ";
            ControlText[4, 0, 3] = " ";
            ControlText[4, 0, 4] = "Select";
            ControlText[4, 0, 5] = "Click to exit";

            ControlActive[0, 4, 0, 0] = true;
            ControlActive[0, 4, 0, 1] = true;
            ControlActive[0, 4, 0, 2] = false;
            ControlActive[0, 4, 0, 3] = false;
            ControlActive[0, 4, 0, 4] = true;
            ControlActive[0, 4, 0, 5] = true;

            ControlActive[1, 4, 0, 0] = false;
            ControlActive[1, 4, 0, 1] = true;
            ControlActive[1, 4, 0, 2] = false;
            ControlActive[1, 4, 0, 3] = false;
            ControlActive[1, 4, 0, 4] = true;
            ControlActive[1, 4, 0, 5] = true;

            ControlText[4, 1, 0] = " ";
            ControlText[4, 1, 1] = "Shipyard";
            ControlText[4, 1, 2] = " ";
            ControlText[4, 1, 3] = " ";
            ControlText[4, 1, 4] = "Select";
            ControlText[4, 1, 5] = "Click to exit";

            ControlActive[0, 4, 1, 0] = false;
            ControlActive[0, 4, 1, 1] = true;
            ControlActive[0, 4, 1, 2] = false;
            ControlActive[0, 4, 1, 3] = false;
            ControlActive[0, 4, 1, 4] = true;
            ControlActive[0, 4, 1, 5] = true;

            ControlActive[1, 4, 1, 0] = false;
            ControlActive[1, 4, 1, 1] = true;
            ControlActive[1, 4, 1, 2] = false;
            ControlActive[1, 4, 1, 3] = false;
            ControlActive[1, 4, 1, 4] = true;
            ControlActive[1, 4, 1, 5] = true;
          
            //Work Control States
            ControlText[5, 0, 0] = "Take Job";
            // Work follows the same pattern: set 1 disables "Take Job" in slot 0, and slot 1
            // switches between "Map" and "Jobs".
            ControlText[5, 0, 1] = "Map";
            ControlText[5, 0, 2] = " ";
            ControlText[5, 0, 3] = " ";
            ControlText[5, 0, 4] = "Select Job";
            ControlText[5, 0, 5] = "Click to exit";

            ControlActive[0, 5, 0, 0] = true;
            ControlActive[0, 5, 0, 1] = true;
            ControlActive[0, 5, 0, 2] = false;
            ControlActive[0, 5, 0, 3] = false;
            ControlActive[0, 5, 0, 4] = true;
            ControlActive[0, 5, 0, 5] = true;

            ControlActive[1, 5, 0, 0] = false;
            ControlActive[1, 5, 0, 1] = true;
            ControlActive[1, 5, 0, 2] = false;
            ControlActive[1, 5, 0, 3] = false;
            ControlActive[1, 5, 0, 4] = true;
            ControlActive[1, 5, 0, 5] = true;

            ControlText[5, 1, 0] = " ";
            ControlText[5, 1, 1] = "Jobs";
            ControlText[5, 1, 2] = " ";
            ControlText[5, 1, 3] = " ";
            ControlText[5, 1, 4] = " ";
            ControlText[5, 1, 5] = "Click to exit";

            ControlActive[0, 5, 1, 0] = false;
            ControlActive[0, 5, 1, 1] = true;
            ControlActive[0, 5, 1, 2] = false;
            ControlActive[0, 5, 1, 3] = false;
            ControlActive[0, 5, 1, 4] = false;
            ControlActive[0, 5, 1, 5] = true;

            ControlActive[1, 5, 1, 0] = false;
            ControlActive[1, 5, 1, 1] = true;
            ControlActive[1, 5, 1, 2] = false;
            ControlActive[1, 5, 1, 3] = false;
            ControlActive[1, 5, 1, 4] = false;
            ControlActive[1, 5, 1, 5] = true;

            //Roster Control States
            ControlText[6, 0, 0] = " ";
            // Roster reuses the Work layout with no slot 0 action, and its two flag sets are
            // identical.
            ControlText[6, 0, 1] = "Map";
            ControlText[6, 0, 2] = " ";
            ControlText[6, 0, 3] = " ";
            ControlText[6, 0, 4] = "Select Job";
            ControlText[6, 0, 5] = "Click to exit";

            ControlActive[0, 6, 0, 0] = false;
            ControlActive[0, 6, 0, 1] = true;
            ControlActive[0, 6, 0, 2] = false;
            ControlActive[0, 6, 0, 3] = false;
            ControlActive[0, 6, 0, 4] = true;
            ControlActive[0, 6, 0, 5] = true;

            ControlActive[1, 6, 0, 0] = false;
            ControlActive[1, 6, 0, 1] = true;
            ControlActive[1, 6, 0, 2] = false;
            ControlActive[1, 6, 0, 3] = false;
            ControlActive[1, 6, 0, 4] = true;
            ControlActive[1, 6, 0, 5] = true;

            ControlText[6, 1, 0] = " ";
            ControlText[6, 1, 1] = "Jobs";
            ControlText[6, 1, 2] = " ";
            ControlText[6, 1, 3] = " ";
            ControlText[6, 1, 4] = " ";
            ControlText[6, 1, 5] = "Click to exit";

            ControlActive[0, 6, 1, 0] = false;
            ControlActive[0, 6, 1, 1] = true;
            ControlActive[0, 6, 1, 2] = false;
            ControlActive[0, 6, 1, 3] = false;
            ControlActive[0, 6, 1, 4] = false;
            ControlActive[0, 6, 1, 5] = true;


            ControlActive[1, 6, 1, 0] = false;
            ControlActive[1, 6, 1, 1] = true;
            ControlActive[1, 6, 1, 2] = false;
            ControlActive[1, 6, 1, 3] = false;
            ControlActive[1, 6, 1, 4] = false;
            ControlActive[1, 6, 1, 5] = true;

            //Game Control states

            ControlText[7, 0, 0] = "Load Game";
            // Game sub-screen 0 offers load, save and options, and sub-screen 1 leads back through
            // slot 2 ("Files"). Both flag sets match.
            ControlText[7, 0, 1] = "Save Game";
            ControlText[7, 0, 2] = "Options";
            ControlText[7, 0, 3] = " ";
            ControlText[7, 0, 4] = "Select slot";
            ControlText[7, 0, 5] = "Click to exit";

            ControlActive[0, 7, 0, 0] = true;
            ControlActive[0, 7, 0, 1] = true;
            ControlActive[0, 7, 0, 2] = true;
            ControlActive[0, 7, 0, 3] = false;
            ControlActive[0, 7, 0, 4] = true;
            ControlActive[0, 7, 0, 5] = true;


            ControlActive[1, 7, 0, 0] = true;
            ControlActive[1, 7, 0, 1] = true;
            ControlActive[1, 7, 0, 2] = true;
            ControlActive[1, 7, 0, 3] = false;
            ControlActive[1, 7, 0, 4] = true;
            ControlActive[1, 7, 0, 5] = true;

            ControlText[7, 1, 0] = " ";
            ControlText[7, 1, 1] = " ";
            ControlText[7, 1, 2] = "Files";
            ControlText[7, 1, 3] = " ";
            ControlText[7, 1, 4] = "Option";
            ControlText[7, 1, 5] = "Click to exit";

            ControlActive[0, 7, 1, 0] = false;
            ControlActive[0, 7, 1, 1] = false;
            ControlActive[0, 7, 1, 2] = true;
            ControlActive[0, 7, 1, 3] = false;
            ControlActive[0, 7, 1, 4] = true;
            ControlActive[0, 7, 1, 5] = true;

            ControlActive[1, 7, 1, 0] = false;
            ControlActive[1, 7, 1, 1] = false;
            ControlActive[1, 7, 1, 2] = true;
            ControlActive[1, 7, 1, 3] = false;
            ControlActive[1, 7, 1, 4] = true;
            ControlActive[1, 7, 1, 5] = true;

            ChartStarIcon = Content.Load<Texture2D>(@"HUDAssets\ChartStarIcon");
            MapReticle = Content.Load<Texture2D>(@"HUDAssets\MapReticle");
            NavScreenBackDrop = Content.Load<Texture2D>(@"HUDAssets\NavMapBackdrop");

            // The map starts 44 px right of the top-left corner plus ScreenOffset, and 86 px below
            // the frame top. It ends 22 px plus ScreenOffset short of the top-right corner, and
            // 270 px above the bottom corner row. Subtracting TLOfMap turns the far corner into a
            // size. With offset 0 and the example frame, (108,150) to (1098,346) gives a 990x196
            // rectangle.
            Vector2 TLOfMap = new Vector2(ScreenOffset + TLPlotPos.X + 44, TLPlotPos.Y + 128 - 42);
            Vector2 BROfMap = new Vector2(TRPlotPos.X - ScreenOffset - 22, BRPlotPos.Y - 270);
            BROfMap -= TLOfMap;

            MapDisplayRectangle = new Rectangle((int)TLOfMap.X, 
                                                (int)TLOfMap.Y, 
                                                (int)BROfMap.X, 
                                                (int)BROfMap.Y);

            // Twenty government names, indexes 0 to 19, all assigned.
            GovTypes = new string[20];
            GovTypes[0] = "Tribal"; 
            GovTypes[1] = "Feudal"; 
            GovTypes[2] = "Coin Tossing"; 
            GovTypes[3] = "Rock-Paper-Scissors"; 
            GovTypes[4] = "Talent Show";
            GovTypes[5] = "Anarchy"; 
            GovTypes[6] = "Monarchy";
            GovTypes[7] = "Meritocracy"; 
            GovTypes[8] = "Democracy"; 
            GovTypes[9] = "Communist";
            GovTypes[10] = "Pie Fight"; 
            GovTypes[11] = "Technocracy"; 
            GovTypes[12] = "Theocracy";
            GovTypes[13] = "Corporate Dictatorship"; 
            GovTypes[14] = "Sham Democracy"; 
            GovTypes[15] = "Jelly Republic";
            GovTypes[16] = "Military Dictatorship"; 
            GovTypes[17] = "Drinking Contests"; 
            GovTypes[18] = "Shouting";
            GovTypes[19] = "Cage-fighting";

            // Content panes start 81 px below the frame top and shrink by ScreenOffset on both
            // sides. FullScreenRect is inset 16 px with a fixed height of 564; in the example it
            // is (80,145,1040,564).
            FullScreenRect = new Rectangle(ScreenOffset + TLPlotPos.X + 16,
                                             TLPlotPos.Y + 81,
                                             TRPlotPos.X - (ScreenOffset * 2 + TLPlotPos.X + 16),
                                             564);

            // The five list panes share X, Y and width: inset 48 px on the left and 72 px in
            // total. Only MsgList is shorter at 228 px; the others are 354. Example:
            // (112,145,984,354).
            LogList = new Rectangle(ScreenOffset + TLPlotPos.X + 48, 
                                        TLPlotPos.Y + 81,
                                        TRPlotPos.X - (ScreenOffset * 2 + TLPlotPos.X + 72),
                                        354);

            MsgList = new Rectangle(ScreenOffset + TLPlotPos.X + 48,
                                        TLPlotPos.Y + 81,
                                        TRPlotPos.X - (ScreenOffset * 2 + TLPlotPos.X + 72),
                                        228);

            MarketList = new Rectangle(ScreenOffset + TLPlotPos.X + 48,
                                        TLPlotPos.Y + 81,
                                        TRPlotPos.X - (ScreenOffset * 2 + TLPlotPos.X + 72),
                                        354);

            UpgradeList = new Rectangle(ScreenOffset + TLPlotPos.X + 48,
                                        TLPlotPos.Y + 81,
                                        TRPlotPos.X - (ScreenOffset * 2 + TLPlotPos.X + 72),
                                        354);

            JobList = new Rectangle(ScreenOffset + TLPlotPos.X + 48,
                                        TLPlotPos.Y + 81,
                                        TRPlotPos.X - (ScreenOffset * 2 + TLPlotPos.X + 72),
                                        354);

            // Each text pane is a copy of its list, placed 4 px below it with its own height. In
            // the example LogText sits at y 145+354+4 = 503, and MsgText at 145+228+4 = 377 with a
            // taller 312 px.
            LogText = LogList;
            LogText.Y = LogList.Y + LogList.Height + 4;
            LogText.Height = 226;

            MsgText = MsgList;
            MsgText.Y = MsgList.Y + MsgList.Height + 4;
            MsgText.Height = 312;

            MarketText = MarketList;
            MarketText.Y = MarketList.Y + MarketList.Height + 4;
            MarketText.Height = 226;

            // These are value copies, so they match MarketText and LogText now but do not follow
            // later changes to those rectangles.
            UpgradeText = MarketText;
            JobText = LogText;

            // NavText keeps JobText's X and width but sits 16 px below the map: 150+196+16 = 362
            // in the example, 144 px tall.
            NavText = JobText;
            NavText.Y = MapDisplayRectangle.Y + MapDisplayRectangle.Height + 16;
            NavText.Height = 144;

            // Inflate grows each side, so the 2x2 box at the centre becomes 502x352. With a
            // 1280x720 centre of (640,360), it spans (389,184) to (891,536).
            PauseBox = new Rectangle((int)ScreenCenter.X - 1, (int)ScreenCenter.Y - 1, 2, 2);
            PauseBox.Inflate(250, 175);

            // Thirty portraits with six layer slots each. The loop fills columns 0 to 3 (head,
            // eyes, mouth, nose), and columns 4 and 5 stay null.
            AlienCharacters = new Texture2D[30, 6];

            // Asset numbers run 1 to 30 while rows run 0 to 29, so CharLoop 7 loads "Head 7" into
            // row 6. A missing numbered asset stops Initialize with a load exception.
            for (int CharLoop = 1; CharLoop < 31; CharLoop++)
            {
                string HeadFile = @"Characters\Head\Head " + CharLoop.ToString();
                string EyesFile = @"Characters\Eyes\Eyes " + CharLoop.ToString();
                string MouthsFile = @"Characters\Mouths\Mouth " + CharLoop.ToString();
                string NosesFile = @"Characters\Noses\Nose " + CharLoop.ToString();

                AlienCharacters[CharLoop - 1, 0] = Content.Load<Texture2D>(HeadFile);
                AlienCharacters[CharLoop - 1, 1] = Content.Load<Texture2D>(EyesFile);
                AlienCharacters[CharLoop - 1, 2] = Content.Load<Texture2D>(MouthsFile);
                AlienCharacters[CharLoop - 1, 3] = Content.Load<Texture2D>(NosesFile);

            }

                CharFrame = Content.Load<Texture2D>(@"Characters\AvFrame");              

                // A fixed moment long before any current clock time, so this "until" time has
                // already passed at start.
                ShowTutorialScreenUntil = new DateTime(2000, 1, 1);
                // Both sector lists start empty.
                LocalSector = new List<SystemStub>();
                Sector = new List<SystemStub>();

                //Tutorial Screens for Onboard Systems

                SkipOnboardTutorialScreen = new bool[11];
                // Eleven slots each for tutorial text and skip flags. Texts fill slots 0 to 9,
                // slot 10 stays null and every skip flag starts false. Slots 1 to 8 describe the
                // eight menu screens in MenuTitles order, with 0 the welcome and 9 the completion
                // message.
                OnboardTutorialScreentext = new string[11];
                OnboardTutorialScreentext[0] = "Welcome to the Onboard Systems walk-through.  Once you've been through every tab on the screen, you'll be granted your docking licence.  Take the time to read each description - it will help you get to know your ship.  You should also read the ship handbook.  Your controls are locked while the walkthrough messages are onscreen, but you can press A to move on. ";
                OnboardTutorialScreentext[1] = "The main status screen tells you where you are, what you're carrying and how well you're doing.  Pressing A will show your ship handbook, and B will show you your ship's log.  As you kill enemies, complete missions and move through the sector, your ranking and legal status will change, depending on what you do.  Other beings will note your rank and status, and treat you accordingly. ";
                OnboardTutorialScreentext[2] = "Your message screen shows a simple email client, which lets you keep in touch with the various beings you come into contact with.  You can reply to some messages, but not all.  As you progress through the game and improve your ranking, people will get in touch with job offers.  Press A to mark a message as read, B to reply to a message if you can, and X to delete a message. Usually, you will be told when a new message has been delivered to you.  It's usually best to wait until you're docked to read your messages due to the risk of attack. ";
                OnboardTutorialScreentext[3] = "The market screen lets you buy and sell cargo.  Simply follow the onscreen instructions.  Plan what you're going to buy and sell, and where - try taking agricultural goods from a farming system to a high-tech system for a good profit.  Plan your trips carefully to increase your cash balance.  You can only trade when docked, but you can view the market anywhere. ";
                OnboardTutorialScreentext[4] = "The navigation screen lets you plot your course around the sector.  When planning trade routes, pay particular attention to the tech and activity levels of your destination system.  You can jump to any system within the yellow circle.  Use up/down on the RIGHT STICK to zoom in and out.  Pressing X will show a larger scale map. ";
                OnboardTutorialScreentext[5] = "In the shipyard screen, you can buy upgrades for your ship.  Make sure you have plenty of fuel and weaponry!  Some upgrades let you perform special missions.  The Short Range Teleport can be especially rewarding and useful!  More powerful lasers are always useful.  Details of how to use the various upgrades are included in the ship handbook. ";
                OnboardTutorialScreentext[6] = "The Jobs screen shows any work which is available to you.  As your ranking increases, the available work gets tougher, but more lucrative.  Some of the jobs will put you in touch with key players, who will ask you to perform more complex tasks for more money.  Press B to view each job's map and plan your route from A to B. ";
                OnboardTutorialScreentext[7] = "Your roster shows you what jobs you've agreed to, and how long you have to complete them.  Make sure you get them done in time - some folk don't take kindly to being messed around!  You can view maps for your roster items here too. ";
                OnboardTutorialScreentext[8] = "The options screen lets you save and load games, configure game options, and control the game music.  You can control all options and save or load games even when you're not docked, so USE IT! ";
                OnboardTutorialScreentext[9] = "You've now completed the Onboard Systems walk-through and have been granted your docking and trading licence.  You can now undock by clicking the RIGHT STICK.  To dock again, fly close to the station and press Y when prompted.  When you undock for the first time, you will be taken through the flight control walkthrough.  You might want to save your progress before you carry on! ";

                // The tutorial stage starts at 0, matching CurrentTutorialSlide set at the top.
                TutorialStage = 0;                            
        }       
    }
}
