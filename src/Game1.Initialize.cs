/*
 * Sets up the game: the constructor configures graphics, the chase and radar cameras, audio and
 * the particle components, and Initialize builds the menu, the shared Rnd generator and the
 * default eight-entry options table before handing control to the framework. MakeSpam builds junk
 * inbox messages from phrases that CreateName and ExtractTextEl pick out of dash-separated word
 * lists by turning three seeds into digit pairs. LoadSector and SaveSector move the sector list
 * through Sector.xml, while the stream helpers serialize options, save slots and player data.
 * MakeSpam needs Rnd from Initialize, LocalPlayer from the constructor and a loaded, non-empty
 * Sector.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
#endregion

namespace SpacePirates
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        List<Projectile> projectiles = new List<Projectile>();

        object syncLock = new object();
        /// <summary>
        /// Fixed-size model tables: 20 slots here and 10 in WreckageZoo, all null until something
        /// assigns them.
        /// </summary>
        Model[] ModelZoo = new Model[20];
        Model[] WreckageZoo = new Model[10];
        /// <summary>
        /// An emitter and listener pair of the kind XNA's 3D sound positioning takes; both start at
        /// the origin with default orientation.
        /// </summary>
        AudioEmitter SoundSource = new AudioEmitter();
        AudioListener SoundEar = new AudioListener();

        int PrevSlide = -1;
        int NumSlides = 17;
        /// <summary>
        /// A 2 by 5 by 4 grid of textures, 40 slots in all, each null until loaded.
        /// </summary>
        Texture2D[, ,] Medals = new Texture2D[2, 5, 4];

        Color CBMBorder = new Color(124, 113, 218);
        Color CBMScreen = new Color(62, 50, 162);

        /// <summary>
        /// The GraphicsDeviceManager has to be created here rather than in Initialize, because the
        /// framework creates the device between the constructor and Initialize.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);

            // These are preferences; the device may settle on another size if the display cannot
            // give 1920 by 1080.
            graphics.PreferredBackBufferWidth = 1920;
            graphics.PreferredBackBufferHeight = 1080;

            graphics.PreferMultiSampling = true;
            // MonoGame asks for 32 samples; 4 is what GL drivers, software ones too, commonly offer.
            graphics.PreparingDeviceSettings += (s, e) => e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = Math.Min(4, e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount);
            // Windowed, so the preferred size above is the window's client size.
            graphics.IsFullScreen = false;

            IsMouseVisible = true;

            Content.RootDirectory = "Content";

            LocalPlayer = new localPlayer();
            PlayerHUD = new HeadsUp();

            // Main chase camera: it sits 10 units along -Z from its target and aims 80 units along
            // -Z, so both offsets point the same way and the view looks past the target.
            Camera = new ChaseCamera();
            Camera.DesiredPositionOffset = new Vector3(0, 0, -10);
            Camera.LookAtOffset = new Vector3(0, 0, -80);
            Camera.NearPlaneDistance = 5;
            // With a near plane of 5 and a far plane of 9,000,000 the depth range spans a ratio of
            // 1.8 million, which leaves little depth-buffer precision for far objects.
            Camera.FarPlaneDistance = 9000000;
            Camera.Stiffness = 50f;
            // Reset comes after every offset and plane is set, so it works from these values and
            // not the defaults.
            Camera.Reset();

            // Four view presets, read with the same index in CameraPositionOffsets: 0 and 1 share
            // the spot 10 units along -Z but aim 8000 units toward -Z and +Z; 2 and 3 sit 200 up
            // and 2500 along +Z or -Z and aim 80000 units the opposite way, 250 up.
            CameraLookAtOffsets = new Vector3[4];
            CameraLookAtOffsets[0] = new Vector3(0, 0, -8000);
            CameraLookAtOffsets[1] = new Vector3(0, 0, 8000);
            CameraLookAtOffsets[2] = new Vector3(0, 250, -80000);
            CameraLookAtOffsets[3] = new Vector3(0, 250, 80000);

            CameraPositionOffsets = new Vector3[4];
            CameraPositionOffsets[0] = new Vector3(0, 0, -10);
            CameraPositionOffsets[1] = new Vector3(0, 0, -10);
            CameraPositionOffsets[2] = new Vector3(0, 200, 2500);
            CameraPositionOffsets[3] = new Vector3(0, 200, -2500);

            // Radar camera placed 500,000 up and 2,000,000 along +Z from its target and aiming
            // straight at it; the distance, about 2.06 million, lies well inside the 32,000,000
            // far plane.
            RadarC = new ChaseCamera();
            RadarC.DesiredPositionOffset = new Vector3(0, 500000, 2000000);
            RadarC.LookAtOffset = new Vector3(0, 0, 0);

            RadarC.NearPlaneDistance = 5;
            RadarC.FarPlaneDistance = 32000000;

            RadarC.Reset();

            MediaControl = new AudioControl(this);
            // Components take part in the framework's Update and Draw only once they are in
            // Components; MediaControl is added before the particle systems, so it is updated
            // first among them when their UpdateOrder values match.
            Components.Add(MediaControl);

            // XBox stuffs (SignIn events and game sessions for other users to jump into)
            Components.Add(new GamerServicesComponent(this));

            // Particle systems:

            explosionParticles = new ExplosionParticleSystem(this, Content);
            explosionSmokeParticles = new ExplosionSmokeParticleSystem(this, Content);
            projectileTrailParticles = new ProjectileTrailParticleSystem(this, Content);
            smokePlumeParticles = new SmokePlumeParticleSystem(this, Content);
            fireParticles = new FireParticleSystem(this, Content);
            plasmaParticles = new SparkParticleSystem(this, Content);

            railGunParticles = new RailGunParticleSystem(this, Content);

            teleportParticles = new TeleParticleSystem(this, Content);

            starFieldParts = new PointPartSystem(this, Content);

            // The order in which these particles are drawn is important.
            // explosions should be drawn before the smoke that they
            // produce, for instance, otherwise the smoke will be obscured by the
            // explosion particles.
            smokePlumeParticles.DrawOrder = 100;
            // Lower DrawOrder values draw earlier: smoke plumes at 100 go first and the star field
            // at 905 goes last, over every other system here. The gaps of 100 leave room to slot
            // new systems between them.
            explosionSmokeParticles.DrawOrder = 200;
            projectileTrailParticles.DrawOrder = 300;
            explosionParticles.DrawOrder = 400;
            fireParticles.DrawOrder = 500;
            plasmaParticles.DrawOrder = 600;
            railGunParticles.DrawOrder = 700;

            teleportParticles.DrawOrder = 850;

            starFieldParts.DrawOrder = 905;

            // Register the particle system components.
            Components.Add(explosionParticles);
            // The order of Add calls sets only the tie-break for updating; drawing follows the
            // DrawOrder values set above, not this order.
            Components.Add(explosionSmokeParticles);
            Components.Add(projectileTrailParticles);
            Components.Add(smokePlumeParticles);
            Components.Add(fireParticles);
            Components.Add(plasmaParticles);
            Components.Add(railGunParticles);
            Components.Add(teleportParticles);
            Components.Add(starFieldParts);
        }

        /// <summary>
        /// Builds one unreplyable message: a random two-part sender and a three-phrase title from
        /// SpamRnd, then a body chosen through the shared Rnd, either assembled from phrase lists
        /// or taken from a fixed set.
        /// </summary>
        private PlayerMessage MakeSpam()
        {
            PlayerMessage p = new PlayerMessage();
            // A fresh Random seeded from the clock on each call; two calls within the same clock
            // tick produce the same sender and title, although the body still varies through Rnd.
            Random SpamRnd = new Random();

            // Two CreateName results joined by a space, each from three seeds in the range 0 to
            // 78345, for example "PIZAF ODIFY".
            p.From = CreateName((float)SpamRnd.NextDouble() * 78345f, (float)SpamRnd.NextDouble() * 78345f, (float)SpamRnd.NextDouble() * 78345f) + " " + CreateName((float)SpamRnd.NextDouble() * 78345f, (float)SpamRnd.NextDouble() * 78345f, (float)SpamRnd.NextDouble() * 78345f);

            // Each list is dash-separated and dash-terminated with a leading space on its first
            // entry; the counts passed below (10, 11, 10) equal the number of entries, so every
            // pick lands on a real phrase.
            string OffertStr = " get-buy-free-best-offer:-find-cheap-cut price-love these-finest-";
            string ProductStr = " hot dates-meds-cheedos-friend-ship-psychoactives-party-protection-klardak-gear-slaves-";
            string PunctStr = " for you-direct-news-BONUS!-improve-power-more-and more-faster-MASSIVE!-";

            string Sentence = ExtractTextEl((float)SpamRnd.NextDouble() * 78235f, (float)SpamRnd.NextDouble() * 18245f, (float)SpamRnd.NextDouble() * 98132f, OffertStr, 10) + " ";
            Sentence += ExtractTextEl((float)SpamRnd.NextDouble() * 78235f, (float)SpamRnd.NextDouble() * 18245f, (float)SpamRnd.NextDouble() * 98132f, ProductStr, 11) + " ";
            Sentence += ExtractTextEl((float)SpamRnd.NextDouble() * 78235f, (float)SpamRnd.NextDouble() * 18245f, (float)SpamRnd.NextDouble() * 98132f, PunctStr, 10) + "!! ";
            p.Title = Sentence;
            p.Class = 1;
            p.CanReply = false;
            // The received time is the real clock moved 96725 days, about 265 years, ahead.
            p.Recieved = DateTime.Now + new TimeSpan(96725, 0, 0, 0);

            p.Body = "Arbitary spam text.  It'll be such a slog writing this I'm holding off on it. ";

            // Uses the shared Rnd created in Initialize, so MakeSpam must not run before
            // Initialize. Values 0 and 1 build a body from phrase lists; 2 picks one of eleven
            // fixed bodies.
            int EmailSelect = Rnd.Next(3);

            if (EmailSelect == 0)
            {
                // Twelve offer phrases and eight product phrases; every product phrase ends with a
                // word such as "in", "at", "of" or "on", so the sector name appended below
                // completes its sentence.
                string OffertStr2 = " We got best-You want finest-BEST FRIEND PRice for-HIT DEAL NOW ON-wow you want more-sector finest-cheap REAL-you shop you save on-only a sohardian would miss our-INSANE low PRICES for-our top seller:-you want, we got-";
                string ProductSrt2 = " brainslug eggs!  If you're thinking BREANSLUG, come and find us at-top of the range Bumbledroids!  Never do a days work again as our charming droids wash, clean, fill out tax returns, and do all those other special jobs! Find our showroom in-inappropriate holographs of galactic celebrities!  Zoox Burdun fixes Shinmnar's interfaces!  Hundreds of the hottest images and MORE from our salespod in-anamtronic corpses of 21st century Earthling celebrities!  Imagine the joy of tabloid sensations cleaning YOUR hull!  Come see us at NECREXPO 74 in-chin shields!  Say goodbye to dribble shame and drolling embarassment.  100s of designs from CHINTECH of-SPACE DEGREE!  Become now a full qualified SPACE ENGINEERING DEGREE for 120CR!  WOW!  Spector is for OYSTER YOU!  ENROLL At our campus in-personal security advisor.  Unfaithful ship?  Do you know what your toes are doing RIGHT NOW?  We can find out and cause paranoia, guilt and insurmountable mistrust!  Find us on-squitroped thermic couplers.  Why put up with substandard field spread and columnation?  We fit while you wait at our shipyard in-";

                // Sector must be loaded and non-empty: with an empty list Rnd.Next(0) returns 0
                // and Sector[0] throws.
                string SectorName = Sector[Rnd.Next(Sector.Count)].Name;

                string BodyCopy = ExtractTextEl((float)SpamRnd.NextDouble() * 78235f, (float)SpamRnd.NextDouble() * 18245f, (float)SpamRnd.NextDouble() * 98132f, OffertStr2, 12) + " ";
                BodyCopy += ExtractTextEl((float)SpamRnd.NextDouble() * 78235f, (float)SpamRnd.NextDouble() * 18245f, (float)SpamRnd.NextDouble() * 98132f, ProductSrt2, 8) + " ";
                BodyCopy += SectorName + ". ";

                p.Body = BodyCopy;
            }

            if (EmailSelect == 1)
            {
                // Eleven offer phrases and eight product phrases, matching the counts passed to
                // ExtractTextEl below.
                string OffertStr2 = " PERFROM MORE with-up all night thanks to-HUGE DELTOIDS on-easy safe cheap-for yuour health:-get BRAIN BOOST-for unrestrained psychic powers try-you shop you save on-lowest prices for our-fill all RX for-you want, we got -";
                string ProductSrt2 = " brainslug eggs! Cure ALL ills! COME JOIN US! -PILKOZAN fopr better, faster, longer, leaner, wider, briefer, zoomier days and nights! -AMAZING tenticle control cream!  Wave goodbye to sucker wilt, feeler canker and molestation lawsuits! -Universal Growth Hormone!  Add 1.8 METERS to your height OVER NIGHT!  Not suitable for beings below 300M. -Lavian crough horn.  Fresh, powdered or smoothie to soothe your aching nardwarblers! -mass constriction field.  NO more tensing in front of those hot Oozanettes!  Loose 10^6 moles of matter NOW! -anti liquification patches for the Huge Gelatenous Blob in your life! (warning : continued use can lead to snell's dropsy, limp chranvar and bowel singularity) -hot stinky love potions!  Guarenteed to have the object of your desires at your mercy!  And by guarenteed we mean unlikely. -";

                string SectorName = Sector[Rnd.Next(Sector.Count)].Name;

                string BodyCopy = ExtractTextEl((float)SpamRnd.NextDouble() * 78235f, (float)SpamRnd.NextDouble() * 18245f, (float)SpamRnd.NextDouble() * 98132f, OffertStr2, 11) + " ";
                BodyCopy += ExtractTextEl((float)SpamRnd.NextDouble() * 78235f, (float)SpamRnd.NextDouble() * 18245f, (float)SpamRnd.NextDouble() * 98132f, ProductSrt2, 8);

                p.Body = BodyCopy;
            }

            if (EmailSelect == 2)
            {
                // Eleven fixed bodies: values 0 to 2 replace only Body and keep the generated
                // sender and title, while 3 to 10 also set a fixed From and Title.
                int EmailSelect2 = Rnd.Next(11);

                if (EmailSelect2 == 0)
                {
                    // Criminal
                    p.Body = "Dear fiend " + LocalPlayer.Tag + "!  To you I send happy day message for best result of sender!  My uncle whi control space in Vaarsih die and want give ALL for miney to upcomy pspaceman like YOUS!  For ULTRA 100,000CR, we need 5,000CR precess fee.  Come to Vaarsih for MASS JOYS!  Worry over!  With love your feind! ";
                }

                if (EmailSelect2 == 1)
                {
                    // Criminal
                    p.Body = "Greetings to you my friend from sunny " + Sector[Rnd.Next(Sector.Count)].Name + "!  I bring good news!  You have won our STELLAR LOTTERY and we have 50,000 credits waiting for YOU!  Simply come to " + Sector[Rnd.Next(Sector.Count)].Name + " and pay 1,000CR administration fee for your winnings!  See you soon! ";
                }

                if (EmailSelect2 == 2)
                {
                    // Criminal
                    p.Body = "FOR ATTENTION OF " + LocalPlayer.Tag + ":  Be informed that HIGH COMISSIONER of " + Sector[Rnd.Next(Sector.Count)].Name + " has been approved to wire you 100,000CR war reparations following your relative death during the Battle of " + Sector[Rnd.Next(Sector.Count)].Name + ".  Please visit our consul and present processing fee of 2,000CR to complete transaction. ";
                }

                if (EmailSelect2 == 3)
                {
                    p.From = "DrDaltaza ";
                    p.Title = "Relaxing game";
                    p.Body = "Tired of fighting and trading?  Want a break from all those assignments?  Why not try CARRUM from VelteRo Games, available NOW on the Xbox LIVE Indie Games channel!  A fine traditional game for 1 to 4 players, featuring Xbox LIVE play, unlockable gameplay items, and a complete soundtrack! ";
                }

                if (EmailSelect2 == 4)
                {
                    p.From = "DrDaltaza ";
                    p.Title = "Spacey Bangers!";
                    p.Body = "You love blowing stuff up, right?  For true exposive space-based satisfaction, why not try SOL SURVIVOR, also available on Xbox LIVE Indie Games?  Written by our good friend Tobrel, it's a sci-fi romp with real character and action! ";
                }

                if (EmailSelect2 == 5)
                {
                    p.From = "DrDaltaza ";
                    p.Title = "Rate your games!";
                    p.Body = "You know you can rate ALL content on your Xbox 360?  Make sure you rate Space Pirates, and all your other Indie games!  Indies write games for the love of it, and appreciate your feedback! ";
                }

                if (EmailSelect2 == 6)
                {
                    p.From = "DrDaltaza ";
                    p.Title = "CHALLENGE!";
                    p.Body = "You look like a game sort of a being!  Want a real challenge?  Why not try THE IMPOSSIBLE GAME, available NOW on Indie Games!  A game which takes a moment to learn, but hours to master!  Are YOU a good enough gamer to beat The Impossible Game?  Only one way to find out! ";
                }

                if (EmailSelect2 == 7)
                {
                    p.From = "DrDaltaza ";
                    p.Title = "A nasty job!";
                    p.Body = "You love a good laser-blasting, slug-stomping, powerup-grabbing platformfest, right?  Sure you do.  Well, have you got oblate spheroids of steel?  Can you take on Dr Slug and his evil minions in NASTY, the hellish platform spawn of Fun Infused Games?  It's available NOW on Xbox LIVE Indie Games! ";
                }

                if (EmailSelect2 == 8)
                {
                    p.From = "DrDaltaza ";
                    p.Title = "BINGO BANGO!";
                    p.Body = "Nothing can beat the visceral pleasure of blowing things up with your very own mobile heavy artillery, and only ONE Indie Game brings you this pleasure and MORE - AWESOME TANK!  General Patten (Deceased) says 'AWESOME TANK is the weapon of choice for the modern gamer!  I insist on AWESOME TANK every time!' Grab it NOW on Xbox LIVE Indie Games! ";
                }

                if (EmailSelect2 == 9)
                {
                    p.From = "DrDaltaza ";
                    p.Title = "Balloons Heaven!";
                    p.Body = "And by 'Heaven' we mean FOR THE WIN!  What happens when Columns meets the Hooke's Law of Springs? Of course it's the mind-bending, fresh and fun Indie game Balloon Blocks!  Match the colors to remove the blocks, but be ready for a shock - these blocks BOUNCE!  Enticing fun for everyone - truly a puzzle with a twist! Available right now from the Indie Games channel! ";
                }
                if (EmailSelect2 == 10)
                {
                    p.From = "DrDaltaza ";
                    p.Title = "Gameplay Help";
                    p.Body = "Want to get even MORE out of Space Pirates?  Why not join us at www.mstargames.example?  Get a free extended soundtrack, gameplay hints and tips, screenshots and other fun freebies as well as keeping up to date with our latest work! ";
                }
            }

            return p;
        }

        /// <summary>
        /// Turns three seeds into a name of two word-list entries. The seed product is formatted as
        /// a whole number, and its first four digits, read as two pairs, choose the entries; for
        /// example, Codes starting "3712" picks entry 37, "pi", and entry 12, "zaf", giving
        /// "PIZAF".
        /// </summary>
        private string CreateName(float Seed1, float Seed2, float Seed3)
        {
            string ReturnedName = "";

            // The seeds, PI and the first factor multiply in float, then widen to double; with
            // seeds below 78345 the product stays near 1.5e15, far below float's limit, and is
            // never negative for non-negative seeds.
            double Number = (Seed1 * Seed2 * Seed3 * (float)System.Math.PI * 25894.67);
            string Codes = Number.ToString("F0").PadLeft(4, '0');

            string Infixes = "odi-fy-oba-che-ip-op-lae-zz-we-fth-ai-pph-zaf-zaph-sno-mo-swe-sve-dji-ahm-du-feo-besh-qe-qu-pen-jun-plo-pho-thu-unc-hoe-jov-vul-ishi-twa-gah-pi-spo-swi-wro-kun-xel-ean-ian-iai-pad-char-eme-ups-leo-ard-bar-tag-ewi-etha-tilo-ash-uta-tat-ine-bok-maas-sle-gun-ril-dum-fre-ach-odo-cri-das-les-bra-ill-dri-ven-chi-obe-raec-tis-hob-lar-tep-com-yhi-yho-pro-iun-umi-ille-evi-soan-ban-ger-san-dma-shi-smy-fav-";

            // Codes contains a number made from the world.  we will chain infixes together.

            for (int z = 1, x = 0; x < z + 1; x++)
            {
                // The loop runs for x = 0 and 1 and reads the first four digits of Codes as two
                // pairs; a shorter Codes is padded with leading zeros.
                string Pair = Codes.Substring(x * 2, 2);

                int Offset = Convert.ToInt16(Pair);

                int startIndex = -1;

                int n;

                // After Offset steps, startIndex sits on the Offset-th dash (-1 before the first
                // entry). Infixes holds 100
                // dash-terminated entries, one for each pair value 00 to 99, so entries added past
                // the hundredth can never be picked.
                for (n = 0; n < Offset; n++)
                {
                    startIndex = Infixes.IndexOf("-", startIndex + 1);
                }

                // endIndex is the length of the entry plus one, counted from the dash before it,
                // hence the minus one in the Substring call below.
                int endIndex = Infixes.IndexOf("-", startIndex + 1) - startIndex;

                string Selected = Infixes.Substring(startIndex + 1, endIndex - 1);

                ReturnedName = ReturnedName + Selected;
            }

            ReturnedName = ReturnedName.ToUpper();

            return ReturnedName;
        }

        /// <summary>
        /// Picks one phrase from a dash-separated template: the first two digits of the seed
        /// product, taken modulo count, give the entry index. For example, Codes starting "47" with
        /// count 10 gives Offset 7, and for OffertStr the walk stops on the seventh dash, selecting
        /// "cut price".
        /// </summary>
        private string ExtractTextEl(float Seed1, float Seed2, float Seed3, string template, int count)
        {
            string ReturnedText = "";

            double Number = (Seed1 * Seed2 * Seed3 * (float)System.Math.PI * 25894.67);
            // Padding to two characters lets a product below 10, such as 5, still yield the pair
            // "05"; a zero product gives "00" and so the first entry.
            string Codes = Number.ToString("F0").PadLeft(2, '0');

            // The loop body runs once, for x = 0, so only the leading pair is used.
            for (int x = 0; x < 1; x++)
            {
                string Pair = Codes.Substring(x * 2, 2);

                // Leading digits are not uniform, since a first digit of 1 turns up more often
                // than 9, so entries are not picked with equal chance.
                int Offset = Convert.ToInt16(Pair) % count;

                int startIndex = -1;

                int n;
                for (n = 0; n < Offset; n++)
                {
                    startIndex = template.IndexOf("-", startIndex + 1);
                }

                // With no dash after startIndex, IndexOf returns -1 and, for any startIndex of 0
                // or more, endIndex comes out -1 or lower, so the check below skips the pick and
                // the method returns an empty string.
                int endIndex = template.IndexOf("-", startIndex + 1) - startIndex;

                if (endIndex > -1)
                {
                    string Selected = template.Substring(startIndex + 1, endIndex - 1);
                
                    ReturnedText = ReturnedText + Selected;
                }
            }

            return ReturnedText;
        }

        /// <summary>
        /// Reads the full sector list from Sector.xml in the title location, replacing Sector, then
        /// rebuilds each mission's duration and clears its active time.
        /// </summary>
        private void LoadSector()
        {
            using (FileStream reader = OpenTitleFile("Sector.xml", FileMode.Open, FileAccess.Read))
            {
                //the object serializer is of type List<SystemStub>....

                XmlSerializer serializer = new XmlSerializer(typeof(List<SystemStub>));

                Sector = serializer.Deserialize(reader) as List<SystemStub>;
            }

            foreach (SystemStub S in Sector)
            {
                foreach (Mission M in S.Missions)
                {
                    // XmlSerializer writes a TimeSpan as an empty element, so durations travel as
                    // the separate DurH, DurM and DurS integers and are rebuilt here.
                    M.MissionDuration = new TimeSpan(M.DurH, M.DurM, M.DurS);
                    M.TimeMissionActive = new TimeSpan(0, 0, 0);
                }
            }
        }

        /// <summary>
        /// Flattens each mission duration into DurH, DurM and DurS, then overwrites Sector.xml;
        /// FileMode.Create truncates any existing file.
        /// </summary>
        private void SaveSector()
        {
            foreach (SystemStub S in Sector)
            {
                foreach (Mission M in S.Missions)
                {
                    // Only the Hours, Minutes and Seconds components are kept: a duration of 26
                    // hours has Hours 2 and loads back as 2 hours, and fractions of a second are
                    // lost.
                    M.DurH = M.MissionDuration.Hours;
                    M.DurM = M.MissionDuration.Minutes;
                    M.DurS = M.MissionDuration.Seconds;
                }
            }

            using (FileStream writer = OpenTitleFile("Sector.xml", FileMode.Create, FileAccess.Write))
            {
                XmlSerializer ser = new XmlSerializer(typeof(List<SystemStub>));

                ser.Serialize(writer, Sector);
            }
        }

        // GAME SETUP

        private void LoadGameOptions(StreamReader reader)
        {
            // The caller opens the stream; this check only looks for a file called
            // "NewGameOptions" on playerDevice and does not read the stream unless that file
            // exists.
            if (playerDevice.FileExists("NewGameOptions"))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(_globalOption[]));

                gameOptions = serializer.Deserialize(reader.BaseStream) as _globalOption[];

                // Arrays shorter than eight entries are widened to eight: entries 0 to 4 are
                // copied, and 5 to 7 are rebuilt with their defaults, dropping any of those the
                // file held. Fewer than five entries make TempOption[4] throw.
                if (gameOptions.Length < 8)
                {
                    _globalOption[] TempOption;

                    TempOption = gameOptions;

                    gameOptions = new _globalOption[8];
                    gameOptions[0] = TempOption[0];
                    gameOptions[1] = TempOption[1];
                    gameOptions[2] = TempOption[2];
                    gameOptions[3] = TempOption[3];
                    gameOptions[4] = TempOption[4];

                    gameOptions[5] = new _globalOption();
                    gameOptions[5].optName = "Y-Axis Invert";
                    gameOptions[5].currentSetting = 1;
                    gameOptions[5].defaultSetting = 1;
                    gameOptions[5].numSettings = 2;
                    gameOptions[5].settings = new string[2];
                    gameOptions[5].settings[0] = "On";
                    gameOptions[5].settings[1] = "Off";
                    gameOptions[5].description = "Swap the way that up/down works on your left stick. ";

                    gameOptions[6] = new _globalOption();
                    gameOptions[6].optName = "Roll/Yaw";
                    gameOptions[6].currentSetting = 0;
                    gameOptions[6].defaultSetting = 0;
                    gameOptions[6].numSettings = 4;
                    gameOptions[6].settings = new string[4];
                    gameOptions[6].settings[0] = "Yaw on bumpers";
                    gameOptions[6].settings[1] = "Roll on bumpers";
                    gameOptions[6].settings[2] = "Yaw on right stick";
                    gameOptions[6].settings[3] = "Roll on right stick";
                    gameOptions[6].description = "Choose which control config to use in flight. ";

                    gameOptions[7] = new _globalOption();
                    gameOptions[7].optName = "Planet markers";
                    gameOptions[7].currentSetting = 1;
                    gameOptions[7].defaultSetting = 1;
                    gameOptions[7].numSettings = 3;
                    gameOptions[7].settings = new string[3];
                    gameOptions[7].settings[0] = "OFF";
                    gameOptions[7].settings[1] = "ON - Green";
                    gameOptions[7].settings[2] = "ON - Blue";
                    gameOptions[7].description = "Choose how planet markers are shown onscreen.\nThis can be useful for colorblind players. ";
                }
            }
        }

        private void LoadSaveGames(StreamReader reader)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(GameSaveSlot[]));
            // Replaces SaveGames wholesale with whatever slots the stream holds.
            SaveGames = serializer.Deserialize(reader.BaseStream) as GameSaveSlot[];
        }

        private void SaveGameOptions(StreamWriter writer)
        {
            XmlSerializer ser = new XmlSerializer(typeof(_globalOption[]));
            // Serializes LocalPlayer.GameOptions, not the gameOptions field that Initialize and
            // LoadGameOptions fill.
            ser.Serialize(writer.BaseStream, LocalPlayer.GameOptions);
        }

        private void SaveSaveGames(StreamWriter writer)
        {
            XmlSerializer ser = new XmlSerializer(typeof(GameSaveSlot[]));
            ser.Serialize(writer.BaseStream, SaveGames);
        }

        private void QuickLoad(StreamReader reader)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(FilePlayerData));
            // Player state passes through FilePlayerData: LoadData takes it in here and
            // GetSaveData produces it in QuickSave.
            LocalPlayer.LoadData(serializer.Deserialize(reader.BaseStream) as FilePlayerData);
        }

        private void QuickSave(StreamWriter writer)
        {
            XmlSerializer ser = new XmlSerializer(typeof(FilePlayerData));
            ser.Serialize(writer.BaseStream, LocalPlayer.GetSaveData());
        }

        private bool CheckSaveFileExists(int Slot)
        {
            // Save slots are files named by their slot number, so slot 3 is the file "3".
            return playerDevice.FileExists(Slot.ToString());
        }

        /// <summary>
        /// Resolves a file name against the game's install location and opens it; the caller owns
        /// the returned stream and must dispose it, as the using blocks above do.
        /// </summary>
        private static FileStream OpenTitleFile(string filename, FileMode mode, FileAccess access)
        {
            string filePath = Path.Combine(StorageContainer.TitleLocation, filename);
            return File.Open(filePath, mode, access);
        }

        protected override void Initialize()
        {
            // Add stuff to the menu
            MainMenu = new Menu();
            MainMenu.NavigateBack = Buttons.B;
            MainMenu.NavigateSelect = Buttons.A;
            MainMenu.NavigateNext = Buttons.LeftThumbstickRight;
            MainMenu.NavigatePrev = Buttons.LeftThumbstickLeft;

            Rnd = new Random();
            LocalSector = new List<SystemStub>();

            // Default camera settings
            Camera.AspectRatio = 3 / 2f;

            // 1023 hours, 12 minutes and 35 seconds, so Elapsed starts at 3,683,555 seconds.
            TimeSpan StartTime = new TimeSpan(1023, 12, 35);

            Elapsed = (float)(StartTime.TotalSeconds);

            LastSlideChange = new DateTime(2000, 1, 1);

            // Default options table: each entry's currentSetting and defaultSetting index into
            // settings, and numSettings equals the length of settings.
            gameOptions = new _globalOption[8];
            gameOptions[0] = new _globalOption();
            gameOptions[0].optName = "Free space camera";
            gameOptions[0].currentSetting = 0;
            gameOptions[0].defaultSetting = 0;
            gameOptions[0].numSettings = 2;
            gameOptions[0].settings = new string[2];
            gameOptions[0].settings[0] = "Onboard";
            gameOptions[0].settings[1] = "External";
            gameOptions[0].description = "Choose which camera setup is used when in space. ";

            gameOptions[1] = new _globalOption();
            gameOptions[1].optName = "FX Vol";
            // Eleven volume steps, 0 for off to 10 for maximum; the default is step 7, and music
            // below defaults to step 5.
            gameOptions[1].currentSetting = 7;
            gameOptions[1].defaultSetting = 7;
            gameOptions[1].numSettings = 11;
            gameOptions[1].settings = new string[11];
            gameOptions[1].settings[0] = "OFF";
            gameOptions[1].settings[1] = "1";
            gameOptions[1].settings[2] = "2";
            gameOptions[1].settings[3] = "3";
            gameOptions[1].settings[4] = "4";
            gameOptions[1].settings[5] = "5";
            gameOptions[1].settings[6] = "6";
            gameOptions[1].settings[7] = "7";
            gameOptions[1].settings[8] = "8";
            gameOptions[1].settings[9] = "9";
            gameOptions[1].settings[10] = "MAX";
            gameOptions[1].description = "Set the volume of sound effects in the game. ";

            gameOptions[2] = new _globalOption();
            gameOptions[2].optName = "Music Vol";
            gameOptions[2].currentSetting = 5;
            gameOptions[2].defaultSetting = 5;
            gameOptions[2].numSettings = 11;
            gameOptions[2].settings = new string[11];
            gameOptions[2].settings[0] = "OFF";
            gameOptions[2].settings[1] = "1";
            gameOptions[2].settings[2] = "2";
            gameOptions[2].settings[3] = "3";
            gameOptions[2].settings[4] = "4";
            gameOptions[2].settings[5] = "5";
            gameOptions[2].settings[6] = "6";
            gameOptions[2].settings[7] = "7";
            gameOptions[2].settings[8] = "8";
            gameOptions[2].settings[9] = "9";
            gameOptions[2].settings[10] = "MAX";
            gameOptions[2].description = "Set the volume of in-game music. ";

            gameOptions[3] = new _globalOption();
            gameOptions[3].optName = "Autosave slot";
            gameOptions[3].currentSetting = 0;
            gameOptions[3].defaultSetting = 0;
            // Setting 0 turns autosave off; settings 1 to 5 name the slot used.
            gameOptions[3].numSettings = 6;
            gameOptions[3].settings = new string[6];
            gameOptions[3].settings[0] = "OFF";
            gameOptions[3].settings[1] = "1";
            gameOptions[3].settings[2] = "2";
            gameOptions[3].settings[3] = "3";
            gameOptions[3].settings[4] = "4";
            gameOptions[3].settings[5] = "5";
            gameOptions[3].description = "Choose which save slot is used for autosave.  Your game will\nbe saved when you jump through hyperspace. ";

            gameOptions[4] = new _globalOption();
            gameOptions[4].optName = "Gamepad Vibration";
            gameOptions[4].currentSetting = 0;
            gameOptions[4].defaultSetting = 0;
            gameOptions[4].numSettings = 2;
            gameOptions[4].settings = new string[2];
            gameOptions[4].settings[0] = "On";
            gameOptions[4].settings[1] = "Off";
            gameOptions[4].description = "Turn the gamepad vibration on or off during gameplay. ";

            gameOptions[5] = new _globalOption();
            gameOptions[5].optName = "Y-Axis Invert";
            gameOptions[5].currentSetting = 1;
            gameOptions[5].defaultSetting = 1;
            gameOptions[5].numSettings = 2;
            gameOptions[5].settings = new string[2];
            gameOptions[5].settings[0] = "On";
            gameOptions[5].settings[1] = "Off";
            gameOptions[5].description = "Swap the way that up/down works on your left stick. ";

            gameOptions[6] = new _globalOption();
            gameOptions[6].optName = "Roll/Yaw";
            gameOptions[6].currentSetting = 0;
            gameOptions[6].defaultSetting = 0;
            gameOptions[6].numSettings = 4;
            gameOptions[6].settings = new string[4];
            gameOptions[6].settings[0] = "Yaw on bumpers";
            gameOptions[6].settings[1] = "Roll on bumpers";
            gameOptions[6].settings[2] = "Yaw on right stick";
            gameOptions[6].settings[3] = "Roll on right stick";
            gameOptions[6].description = "Choose which control config to use in flight. For rotation on the\nright stick, onboard computer functions are selected using\nthe bumper buttons. ";

            gameOptions[7] = new _globalOption();
            gameOptions[7].optName = "Planet markers";
            gameOptions[7].currentSetting = 1;
            gameOptions[7].defaultSetting = 1;
            gameOptions[7].numSettings = 3;
            gameOptions[7].settings = new string[3];
            gameOptions[7].settings[0] = "Off";
            gameOptions[7].settings[1] = "On - Green";
            gameOptions[7].settings[2] = "On - Blue";
            gameOptions[7].description = "Choose how planet markers are shown onscreen.\nThis can be useful for colorblind players. ";

            // Must stay last: the base call initializes the components added in the constructor
            // and then runs LoadContent, so everything above is set before content loads.
            base.Initialize();
        }

        /// <summary>
        /// Returns the negated Atan2 of the X and Y differences, measuring angle from the +Y axis;
        /// a target straight along +X gives Atan2(1, 0) = π/2, returned as -π/2, and a target along
        /// +Y gives 0.
        /// </summary>
        private float Vec2Ang(Vector2 aPlayer, Vector2 aTarget)
        {
            return -(float)Math.Atan2(aTarget.X - aPlayer.X, aTarget.Y - aPlayer.Y);
        }

        /// <summary>
        /// A laser counts as free when its velocity is exactly zero. The scan does not stop at a
        /// match, so it returns the highest such index, for example 5 when lasers 2 and 5 are both
        /// still, and -1 when none are or the list is empty.
        /// </summary>
        private int FirstFreeLaser()
        {
            int FreeIndex = -1;

            for (int n = 0; n < Lasers.Count; n++)
            {
                if (Lasers[n].Velocity == Vector3.Zero)
                {
                    FreeIndex = n;
                }
            }

            return FreeIndex;
        }
	}
}
