/*
 * Declares the state of one part of the partial HeadsUp class: textures, fonts, screen positions
 * and colours for on-screen display, fixed text tables for menus, ranks, governments, controls and
 * a tutorial sequence, and counters for scrolling, panel modes and tutorial progress. Most fields
 * have no initialiser, so reference fields stay null and numeric, Vector2, Color and Rectangle
 * fields stay at their zero defaults until assigned. The one method, FormatText, works alone: it
 * takes a character width and a string and returns the string with newlines inserted between
 * space-separated words, touching no field.
 */
#region Using Statements
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
   using Microsoft.Xna.Framework;
   using Microsoft.Xna.Framework.Input;
   using Microsoft.Xna.Framework.Graphics;
   using Microsoft.Xna.Framework.Content;

   using Microsoft.Xna.Framework.Storage;

#endregion

namespace SpacePirates {
    public partial class HeadsUp {

        /// <summary>
        /// Created with the instance, so it starts as an empty list rather than null; being public,
        /// other code may fill, read or replace it.
        /// </summary>
        public List<MarketScreenRow> MarketScreen = new List<MarketScreenRow>();
        /// <summary>
        /// Private and created empty at construction, so code in the class can add to it without a
        /// null check unless the field is reassigned.
        /// </summary>
        List<FlashMessage> PopUps = new List<FlashMessage>();

        /// <summary>
        /// Public with no initialiser, so it is null until some other code assigns a Scanner.
        /// </summary>
        public Scanner PlayerScanner;

        #region Fields
        // ************************
        // Set up state variables and colour for on screen display of targeting reticle.

        GraphicsDeviceManager GfxManager;
              /// <summary>
              /// The batch and the four fonts have no initialisers and stay null until assigned, so
              /// drawing with any of them before then throws a NullReferenceException.
              /// </summary>
              SpriteBatch spriteBatch;
              SpriteFont spriteFont;
              SpriteFont LargeFont;
              SpriteFont MediumFont;
              SpriteFont SmallFont;

        /// <summary>
        /// Starts at Vector2.Zero, the top-left origin of XNA screen coordinates, until moved.
        /// </summary>
        Vector2 ReticlePosition;
        Texture2D ReticleSprite;
        Color ReticleColour = Color.LemonChiffon;

        // ************************
        // Set up HUD stuff. 
    
        Vector2 RadarHomePosition;
        /// <summary>
        /// Separate fields from RadarHomePosition, so moving the home position does not move the
        /// backdrop plot position.
        /// </summary>
        Vector2 RadarBackdropPlotPosition;
        Texture2D RadarBackdrop;

        /// <summary>
        /// The two corners bound the safe area; until set both are (0,0), which describes a region
        /// of no size.
        /// </summary>
        Vector2 SafeAreaTopLeft;
        Vector2 SafeAreaBottomRight;

              Texture2D ThrustBar;
        Vector2 ThrustIndicatorPlotPosition;
        /// <summary>
        /// Starts at 0.0f; no range is enforced on it here.
        /// </summary>
        float CurrentThrust;

              Texture2D RadialBar;    
        /// <summary>
        /// The dial is defined by a centre point and an integer radius; both start at zero, giving
        /// a dial of no size until set.
        /// </summary>
        float LaserTemp;
        Vector2 LaserTempDialCenter;
        int LaserTempDialRadius;

        /// <summary>
        /// Same centre-and-radius pairing as the laser dial, held in separate fields so the two
        /// dials are placed independently.
        /// </summary>
        Vector2 VelocityDialCenter;
        int VelocityDialRadius;

              Texture2D ScannerBlob;
              Texture2D MissilePanel;
              Texture2D MissileIcon;
        Vector2 MissilePanelPlotPosition;

        /// <summary>
        /// Two-dimensional texture array with no allocation here; it is null until created with its
        /// dimensions, and both indices must then stay within those bounds.
        /// </summary>
        Texture2D[,] AlienCharacters;
        Texture2D CharFrame;

        string TargetRange; // Strings for target specific info and their display timers.
        string TargetDescription;
        string TargetName;
        string TargetValue;
        string TargetCargoStatus;

        /// <summary>
        /// The mode flag starts false and both fade values at 0.0f; keeping the previous mode in
        /// its own field leaves the earlier value available alongside any new one.
        /// </summary>
        bool lastTargetDisplayMode;
        float TargetDisplayFadeStep;
        float TargetDisplayFadeLevel;

        public Texture2D NavScreenBackDrop;

              Vector2 InfoScreenPlotPos;
              Vector2 TargetNamePlotPos;
        Vector2 TargetValuePlotPos;
        Vector2 TargetRangePlotPos;
        Vector2 TargetInfoPlotPos;
              Color InfoFadeColour;


        /// <summary>
        /// Public with no initialiser, so the list is null until some other code creates it; adding
        /// to it before then throws a NullReferenceException.
        /// </summary>
        public List<HLine> HUDLines;    // For plotting primatives (lines or rectangles)
        Vector2 HUDPlotPos;             // All plotted at this origin.
 
              Texture2D ShieldPanel;    // Shield Status 
        Vector2 ShieldPanelPlotPos;
        Texture2D ShieldMap;
              Texture2D ShieldBar;
        Vector2 ShieldMapPlotPos;
        Vector2 CashTextPlotPos;
        /// <summary>
        /// Defaults to transparent black, with all four channels zero, until assigned.
        /// </summary>
        Color ShieldPlotColour;

        Texture2D LockButton;
        Texture2D MapReticle;

        Texture2D ButtonA;
        Texture2D ButtonX;
        Texture2D ButtonB;
        Texture2D ButtonY;
        Texture2D StickLEFT;
        Texture2D StickRIGHT;
        
        float LockButtonFade;
        Vector2 LockButtonPlotPos;

        float PlayerRating;
        float PlayerStatus;

        float HighlightRot;

        // These need to persist through scene changes... so put them here.
        int NewPanelMode = 0;
        /// <summary>
        /// Both modes start at 0, so old and new are equal until one of them is changed.
        /// </summary>
        int OldPanelMode = 0;

        Texture2D PowerUpTile;
        Texture2D ActivePowerUpFrame;
        Texture2D IconHighlight;
        /// <summary>
        /// Starts as an empty list of ints; if ActivePowerUp, which starts at 0, is used as an
        /// index into it, 0 is valid only once the list holds an item.
        /// </summary>
        List<int> PowerUps = new List<int>();
        Vector2 PowerUpPlotPos;
        int ActivePowerUp;

        Texture2D DockButton;
        Texture2D TutBackdrop;
        Vector2 DockButtonIconPlotPos;
        Vector2 DockButtonTextPlotPos;

        bool NewMessages;

        // *************************
        // Stuff to support HUD Menus,
              Texture2D MenuPalette;

        Texture2D RowHighlight;
              Texture2D LTNav;
              Texture2D RTNav;

        Texture2D EnemyShieldIndicator;

              /// <summary>
              /// Rectangle is a value type, so each of these ten menu rectangles starts as
              /// (0,0,0,0) and describes no screen area until set.
              /// </summary>
              Rectangle MSTopLeft,MSTopRight,MSTop;
              Rectangle MSBotLeft,MSBotRight,MSBot;
              Rectangle MSLeft,MSRight,MSTab,MSBkgnd;

              /// <summary>
              /// Both start as empty rectangles in the same way as the menu frame pieces above.
              /// </summary>
              Rectangle MDisplay;
              Rectangle HighlightRow;

        /// <summary>
        /// Seven titles at indices 0 to 6; an index outside that range throws
        /// IndexOutOfRangeException.
        /// </summary>
        String[] MenuTitles = new String[] { "EQUIP SHIP","MISSIONS", "UNLOCK UPGRADES", "MARKETPLACE", "VISUAL COMMS", "SHIELDS", "CREDENTIALS" };
              /// <summary>
              /// Three entries, indices 0 to 2.
              /// </summary>
              String[] LegalStatusDescr = new String[]{"Cult Member","Outlaw", "Crime Lord" };
              /// <summary>
              /// Seventeen entries, indices 0 to 16; index 0 gives the first rank listed and 16 the
              /// last.
              /// </summary>
              String[] RankingDescr = new String[]{"Z-grade Eco-pirate","Lapsed Pilot", "Ticket Jumper", "Spectrum Hopper", "Mid-grade Starhopper", "Interstellar Airman", "Vector Jammer", "Supertrafficker", "Meson Maven", "Force Stretcher", "Quasar Chaser", "Extreme Hyperspacer", "Space Navigator", "Pan Galaxy Pilot", "Astro Ace", "Transcendentalist", "Space Pirate"};

              // Key: Xbox, PC, iOS, Tablet - plotted onscreen as required 
              Vector2[] MenuControls = new Vector2[] { new Vector2(1, 0), new Vector2(1, 1), new Vector2(4, 0), new Vector2(4, 1), new Vector2(6, 0), new Vector2(6, 1) };
              /// <summary>
              /// Fourteen names at indices 0 to 13.
              /// </summary>
              String[] GovTypes = new String[] { "Feudal Anarchy", "Helot Colony", "Stellar Communion", "Crystal Singers", "Meme Machine", "Mercantile Cabal", "IRSC", "United Gas Authority", "PrivateUtility", "Drone Overmind", "Independent","Corporate Authority","Authoritarian Technocracy","Chirality Restrictions"};
              /// <summary>
              /// Six groups of two rows of eight strings. Within a row, each even position holds
              /// text and the following odd position names the platform it goes with, in the order
              /// XBox (or Xbox), PC, iPhone, Tablet; some text slots are empty strings. C# requires
              /// the initialiser to match the declared sizes exactly, so adding a group, row or
              /// slot means changing the 6, 2 or 8.
              /// </summary>
              string[,,] ControlText = new string[6, 2, 8]{
                                                        {{ "ENGINE", "XBox", "ToggleThrust", "PC", "Tap Button", "iPhone", "Tap Button", "Tablet" },
                                                        { "BREAK", "XBox", "Brake Speed", "PC", "Press Button", "iPhone", "Press Button", "Tablet" }},

                                                        {{ "MUSIC", "XBox", "Music", "PC", "", "iPhone", "", "Tablet" },
                                                        { "SFX", "XBox", "Sound FX", "PC", "", "iPhone", "","Tablet"}},
                                                        {{ "ORIENTATION", "Xbox", "Orientation", "PC", "Orientation", "iPhone", "Left Stick", "Tablet" },
                                                        { "ORIENTATION", "Xbox", "Orientation", "PC", "Orientation", "iPhone", "Left Stick", "Tablet" }},
                                                        {{ "EQUIPMENT", "Xbox", "Power Up", "PC", "Shift", "iPhone", "PU Button", "Tablet" }, 
                                                        { "PILOTSTATION","Xbox", "Pause", "PC", "Esc","iPhone", "Pause Button", "Tablet" }},
                                                        {{ "WEAPONS", "Xbox", "Changes Weapons", "PC", "Tab", "iPhone", "Weapon Button", "Tablet" }, 
                                                        {"SHIELDS", "Xbox", "Fires Weapons", "PC", "Mouse Left Button", "iPhone", "Fire Button", "Tablet" }},
                                                        {{ "GUIDESYSTEMS", "Xbox", "Toggles Visual Comms", "PC", "T Key", "iPhone", "VisComms Button", "Tablet" }, 
                                                        { "POWERUP","Xbox", "Changes PowerUp System", "PC", "Hold Shift", "iPhone", "PowerUp Button", "Tablet" }}};

        /// <summary>
        /// Shaped to match ControlText's six groups and two rows, with a third dimension of size 1,
        /// so that index can only be 0, and four flags per row, the same count as the platform
        /// names in each ControlText row. Only group 2, row 0 holds false values, in its last two
        /// places.
        /// </summary>
        bool[,,,] ControlActive = new bool[6, 2, 1, 4] {
                                                        {{{true, true, true, true }},  
                                                        {{true, true, true, true }}},
                                                        
                                                        {{{true, true, true, true }},
                                                        {{true, true, true, true }}},

                                                        {{{true, true, false, false }},
                                                        {{true, true, true, true }}},

                                                        {{{true, true, true, true }}, 
                                                        {{true, true, true, true }}},

                                                        {{{true, true, true, true }},
                                                        {{true, true, true, true }}},

                                                        {{{true, true, true, true }},
                                                        {{true, true, true, true }}}};

        public bool OKToSetHyperSpaceTarget = true;      // Only has a value of false when all UI screens are inactive, except the nav screen.

        int HighlightRowNumber;
        int Unread;

        Vector2 ScreenCenter;
        Vector2 CenterMe;

        /// <summary>
        /// Two arrays, neither allocated here; if both are indexed by the same position they must
        /// be created with equal lengths.
        /// </summary>
        cargoCats[] CargoCatagories;
        int[] CargoCounts;
        int HighlightMarketRowNumber;
        /// <summary>
        /// Set to 15 at construction; as a non-const field it can still be changed at run time.
        /// </summary>
        int ScreenOffset = 15;

        /// <summary>
        /// Four positions forming a 2x2 grid: x is 200 or 260 and y is 501 or 587, with index 0 at
        /// (200,501), 1 at (200,587), 2 at (260,501) and 3 at (260,587).
        /// </summary>
        Vector2[] ButtonPlotPos = new Vector2[] {new Vector2(200,501), new Vector2(200,587), 
                                                 new Vector2(260,501), new Vector2(260,587)};

        // Messages Page
              Rectangle BackDropPlotPos; 
              /// <summary>
              /// Like the menu rectangles, these layout rectangles are value types starting at
              /// (0,0,0,0), so each must be assigned before it describes any screen area.
              /// </summary>
              Rectangle TLPlotPos,TRPlotPos,BLPlotPos,BRPlotPos;
              Rectangle TopEdge1,BotEdge,LeftEdge,RightEdge;
              Rectangle LogList,LogText;
              Rectangle MsgList,MsgText;
              Rectangle MarketList,MarketText;
              Rectangle UpgradeList, UpgradeText ;
              Rectangle JobList,JobText;
              Rectangle NavText;
              Rectangle PauseBox;

              /// <summary>
              /// Public value-type field: code that copies it into a variable and changes that copy
              /// leaves this field unchanged.
              /// </summary>
              public Rectangle FullScreenRect;

              Texture2D ChartStarIcon;

              public Rectangle MapDisplayRectangle;
              /// <summary>
              /// Public and starting at 0, so it equals ChosenTargetSolarSystem until either one
              /// changes.
              /// </summary>
              public int TargetSolarSystem = 0;
              int ChosenTargetSolarSystem = 0;       // Make sure player doesn't get OBO with targetting keys.
              public int ClosestSystemIndex;

              /// <summary>
              /// Five slots, indices 0 to 4, each null until a texture is stored.
              /// </summary>
              Texture2D[] DeployableIcons = new Texture2D[5];
              /// <summary>
              /// Six slots filled explicitly with null, the same contents a plain new Texture2D[6]
              /// would have.
              /// </summary>
              Texture2D[] MissionIcons = new Texture2D[6] { null, null, null, null, null, null };

              public List<SystemStub> LocalSector = new List<SystemStub>();    // List of the systems within range of the ships new HyperSpaceCore
              public List<SystemStub> Sector = new List<SystemStub>();         // List of systems that player currently knows about.
                                                                 // Largely redundant... but still used to index all player known systems for pathfinding maths read from PD.

        float[] PanelSelectAlpha;
        /// <summary>
        /// Defaults to transparent black, not to ReticleColour's LemonChiffon, until assigned.
        /// </summary>
        Color CurrentReticleColour;
        /// <summary>
        /// Not allocated here, so null until an array is created.
        /// </summary>
        Texture2D[] LogIcons;

        Vector2 CenterPos, HomePos, SysPos, ScreenPos;

        /// <summary>
        /// Explicitly null at start; CurrHBP and LastHBP below both begin at 0.
        /// </summary>
        Texture2D CurrentHandbookPage = null;
        Texture2D UpArrow;
        Texture2D DownArrow;
        Texture2D ScrollBar;
        Texture2D ScrollBarBackground;
        /// <summary>
        /// Both arrow colours default to transparent black until assigned.
        /// </summary>
        Color UpArrowColour,DownArrowColour;

        /// <summary>
        /// Position starts at ScrollBarMin, 0, with ScrollBarMax 475 and a step of 10: from 0, 47
        /// steps reach 470 and one more would give 480, past the maximum.
        /// </summary>
        int ScrollBarStep = 10;
        int ScrollBarMax = 475;
        int ScrollBarMin = 0;
        int ScrollBarPos = 0;
        /// <summary>
        /// Both start at 0, so the two are equal until one changes.
        /// </summary>
        int CurrHBP = 0;
        int LastHBP = 0;

        // From the game... keep a local reference....
        localPlayer LocalPlayer;
        /// <summary>
        /// Private ContentManager reference, null until assigned.
        /// </summary>
        private ContentManager Content;

        // **************************
        // Stage control for Onboarding tutorial..
        public int TutorialStage;
        /// <summary>
        /// Both flags start false; TutorialStage above starts at 0.
        /// </summary>
        public bool TutorialMessageActive;
        public bool AwardDockingLicence;

        /// <summary>
        /// Seventeen flags, indices 0 to 16; the false entries are at indices 4, 9, 10 and 11 and
        /// the rest are true.
        /// </summary>
        bool[] SkipOnboardTutorialScreen = new bool[]{true,true,true,true,false,true,true,true,true,false,false,false,true,true,true,true,true};

        /// <summary>
        /// Twenty-two text entries, indices 0 to 21; some contain \n, which FormatText keeps as an
        /// ordinary character inside a word.
        /// </summary>
        string[] OnboardTutorialScreentext = new string[] {"We find ourselves in dire straights, Captain. I will require your assistance at once.",
                                                           "Starting systems online....... Orientation drift developing. Radial guard field is destabilised. 90.2% remains. Performance gas levels 'order of magnitude' lower than expected.",
                                                           "Mining operation resulted in unexpected mineral harvest. It would seem that an intel officer was also on board and obviously desired secrets we do not possess.",
                                                           "We survived, but now we need to lick some pretty nasty wounds. Our cargo pods are almost empty, some course stocks of space cereal remain... Starship Captain John Geohayan's commission has supplied a Class F2 mining barge. The rescue canisters are on route. Two dock stations remain functional. Flight batteries are at 10%.",
                                                           "Select engine state using controller, redistribute power from propulsion, systems and auxillary to charge batteries from here to next dock station (approximately 4 minutes of travel at top speed from my current calculations). Power to auxillary systems appears to be low.. Explain Upgrades..PowerUp Charge times. .. Talk about Gaussian Shields and how they can save your bacon….",
                                                           "Select from the three courses on the starboard map and press lock button to start the ship. Getting close to dock station will activate navigational lock and fine control of ship's orientation can resume. The screen on the right keeps track of your current trajectory.",
                                                           "Lovely.. Nobody has scanned or feared my puny craft yet. We need to do business. New hulls need charging and my cargo pods are full of rare question mark powder...Get docked, take these canisters, cash in your chips and unlock your docking licence.",
                                                           "We got the calibration wrong. Now we have to turbo charge our ancient mining laser we will have a few seconds to over charge the beast. Want you to see how it works After you watch the intergalactic meteor impact press B to continue. BIG EVENT!",
                                                           "Thanks for staying the course Captain I am recalibrated and a few rating tweaks need to be done. The ship has not been configured to your neural pattern yet, we need to hop in to a nice simulator somewhere close to run the re-architecture.",
                                                           "CAAAPPPttaaanNN The ship, it's systems are constantly distracting me from the me that is me is speaking to you. It's me I'm bizzycomputikkng. Iams dispermsals of error erroniy uncorolallery but I will ketchupy soon. \n PRESS del to skip!",
                                                           "Sir, just been teeming up with the head scrambler. It appears that the racial tension in this sector has been by design and now is coming to a terrible climax... This data feed was intercepted from a passing Capital Ship's Bridge... COMMS MSG#09643jj{f0a} \n PRESS del to skip!",
                                                           "... mutual annilihalification looks inevitable. Christ almighty, this was going to be the tenth cull in 6E6 cycles of AMR's (Auto Mutual Recoil). Beleive you me; if my ilk had arms and legs the AIs would be blissing out in a crystalline heaven and the meat peds would be over a brainbox of chips and we wouldn't even be a galaxy! \n PRESS del to skip!",
                                                           "Negotiations between race slash guilds and AI slash guilds... Revisit regularly for updates hmm? IIIII left the ships com chips... My ship manifest says... I'm sorry... Madame? I've been headhopping. \n PRESS del to skip!",
                                                           "In 3 DAYS all captains will raise staboard ports 13B88Rea,cBh37. TRANSMISSION OVER!",
                                                           "The Helix Gaussian Mining Barge is a fortified asteroid retriever with a powerful Boson Mining Laser. It is reasonably fast next to other mining machines, this is reflected in it's comparitive advantage. It carries a light defensive payload; Cybernetic Asteroid Shields, a self repair unit and three fast moving Blast Missiles. All are resistant to enemy Chaff and will home onto a locked signal. The craft can rely on its Mining Laser for defence, it is extremely powerful and remains active when all other deterrents are dormant.\n PRESS X to skip!",
                                                           "The Gaussian Shields protect the ship from intergalactic debris, enemy small arms and warp charge backdraft.  The pulsing nature of the force field results in some backscatter. The cybernetic systems have been outfitted with harmonic dampening codes to keep this effect to a minimum and compensate for density of field exposure in clusters of debris. The cluster of glyphs represent the second line of defence and are a snapshot in time of a fuzzing volume generated in an area just above the health bar. The state of this map is continually processed by dedicated shield hardware to indicate heat (collision damage) levels. The radial pattern of these glow plots represent load levels of shield faces; they are both reinforced (bold map) and discharged (light map).   Shield exposure can be severe, in this state the shield is reinforced forewardmost. Six cells red indicate the highest lateral demands.   The big blue blob on the intelligence map represents the station I want to dock with. The display quotes load resistance time, the bigger the number the better. The big red orb represents a threat. For the moment this system has no ability to threaten, either offensively or defensively.\n PRESS Y to skip!",
                                                           "Gaussian force fields were first developed at Eta-Carina in the 54th century ad as an antithesis to quantum smeers (cutting edge pressure generators) and ontological replicators (Alien AI project that harnessed quantum entanglement phenomena to recreate universes and the consequential kick back of equal and opposite universe exploitation on the local energy matrix.)  Surface tensions created in universal recreation left entanglement pathways openly vulnerable to quantum smeer testing, these were outlawed in universal equity treaties well before the 58th Century AD (Before Konstanz) due to the not so symmetric breaching of space time that was caused.. implosions and such.\n PRESS X to skip!",
                                                           "Coriolis droplet generators produced a noise so weak that the interference pattern from universes recreation technology broke down. The fuzzing volume developed negligible energy consumption characteristics and a self-resonance during use eradicated cosmic heat exchange issues seen earlier. It allowed spacecraft to settle in local space and during working time (orbit) it negated curvature of a minotaur boundary (the dimensional constraints caused by known universe recreation). Much more info can be found here at http://about.studio.example/dev/logs/10/testing_03.html but at the time all civilisations representatives signed a multilateral treaty restricting use of the technology except in the relm of testing and exploration. No maintainance issues over the next 10,000 cycles were reported.\nPRESS Y to skip!",                                             
                                                           "The Helix Gaussian Mining Barges are powerful spacecraft designed to withstand combat. The sensor array is not the most powerful available, therefore it allows the computer space to install a recognisance package to be used during the shields or lasers charging cycle. Players need only enable defensive caparison for the moment indeed some weapons (Mining Lasers for instance) may only penetrate shields when the other one is active. This is a middle to late game feature and should be avoided for your first 100 hrs to avoid frustration.\nPRESS B to skip!",
                                                           "A war is raging between the races of the galaxy, you may decide to join or trade with either side, or play the bystander row of life. Your interation with these guys will be dependent on earning respect in the systems.\nPRESS BACK to skip!",
                                                           "That concludes onboarding. I helped you jettison our cargo. Sixty question marks and we insurance claimed the lot. I removed your explosive rearrangement key for safety but we may need it in the future, I hope to find more than craters and stuff down here, maybe bustling starports with news and snacks. \nPlease be careful, there are many bad spacecraft out there. Or you can just farm trees or something. You have 5,000 credit.\nPRESS A to commence game play or B to view BACKSTORY!",
                                                           "Backstory: The spacefolk hunting for an all encompassing genetic code to find the origins of the universe were fascinated by the implications of their work at SGF-PCE4 (Space Genetics Facility; Planetary Chain Explorers; 4th Division)  Peculiar combinations of Dark Matter on distant Planets and Exposed Magnetic Leyline combinations on others appeared to be producing total gene expression. It was the code of life and the questions “how did this come to be? And why?” These questions raced through the minds of every team member as they were to head off on expedition to gain more data.  \nClick A to proceed. "                                                           
                                                           };

        /// <summary>
        /// DateTime is a value type, so until assigned this holds DateTime.MinValue, earlier than
        /// any real clock time.
        /// </summary>
        DateTime ShowTutorialScreenUntil;
        int CurrentTutorialSlide;

        /// <summary>
        /// Public with no initialiser, so null until a list is assigned.
        /// </summary>
        public List<shipYardUpgrades> CurrentShipYard;

        #endregion Fields


        /// <summary>
        /// Wraps Body by inserting \n before a word that would push the current line past Width
        /// characters, and returns the new string. It walks the string with IndexOf, taking each
        /// word together with its trailing space, so counted lengths include that space. With Width
        /// 10 and "one two three": "one " makes 4, "two " makes 8, then the final "three" would
        /// make 13 &gt; 10, so the result is "one two \nthree", keeping the space before the break.
        /// Width counts characters, not drawn width.
        /// </summary>
        public string FormatText(int Width, string Body) {

            // wordStart is where the next word begins; growingStrCount is the character count of
            // the line being built, reset to 0 after each inserted newline.
            int wordStart = 0;
            string word;
            int space;
            int cChar = 0;
            bool done = false;
            string result = "";
            int growingStrCount = 0;
            // Each pass takes one space-ended word; the pass that finds no further space takes the
            // remainder and ends the loop, so an empty Body returns an empty string, and a null
            // Body throws at the first IndexOf.
            while (done == false) {
                // Only the space character separates words; tabs and newlines stay inside a word
                // and do not reset the line count. With two spaces in a row, the second becomes a
                // one-character word of its own.
                space = Body.IndexOf(" ", wordStart);
                if (space > -1) {
                    // The length 1 + space - wordStart includes the space itself; for "ab cd" read
                    // from 0 the space is at 2, giving "ab " of length 3.
                    word = Body.Substring(wordStart, 1 + space - wordStart);
                    cChar += word.Length;

                    // Breaks before this word when the line would exceed Width. A word that starts
                    // a line (growingStrCount 0) gets no break, even when longer than Width.
                    if (growingStrCount > 0 && growingStrCount + word.Length > Width) {
                        result += "\n";
                        growingStrCount = 0;               
                    }
                    result += word;
                    // Moving past the space makes the next IndexOf search start at the following
                    // word, so wordStart grows on every pass.
                    wordStart = space + 1;
                    growingStrCount += word.Length;
                }
                // After the last space, the rest of Body is the final word, with no trailing
                // space; the word.Length > 0 test keeps a trailing space in Body from adding a
                // newline followed by nothing.
                if (space == -1) {
                    word = Body.Substring(wordStart);
                    if (word.Length > 0 && growingStrCount > 0 && growingStrCount + word.Length > Width) {
                        result += "\n";
                    }
                    result += word;
                    // The loop always gets here, because wordStart moves past each space found and
                    // IndexOf eventually finds none.
                    done = true;
                }
            }

            // The returned string holds every character of Body in its original order, with only
            // \n characters added.
            return result;

        }
    }
}
