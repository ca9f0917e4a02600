// Stand-in for the XNA sign-in and billing service (Microsoft.Xna.Framework.GamerServices), which
// MonoGame does not have. Not the real service: one local profile is signed in on PlayerIndex.One,
// named after the OS user, not signed in to Live and without purchase privilege. The game is
// unpaid: Guide.IsTrialMode answers true, and only a test can change that.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        static bool isTrialMode = true;

        /// <summary>True: nothing has been bought. Only the test assembly may set it.</summary>
        public static bool IsTrialMode
        {
            get { return isTrialMode; }
            internal set { isTrialMode = value; }
        }

        /// <summary>There is no system overlay.</summary>
        public static bool IsVisible
        {
            get { return false; }
        }
    }

    public enum GamerPresenceMode
    {
        ScenarioMode,
        TimeAttack,
        PlayingMinigame,
        Paused,
        EditingLevel,
        SurvivalMode,
        Winning,
    }

    public class GamerProfile
    {
    }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode;
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return false; } }
    }

    public class GameDefaults
    {
        public bool InvertYAxis { get { return false; } }
    }

    public class Gamer
    {
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public string Gamertag;

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }
    }

    public class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex;
        public readonly GamerPresence Presence = new GamerPresence();
        public readonly GamerPrivileges Privileges = new GamerPrivileges();
        public readonly GameDefaults GameDefaults = new GameDefaults();
        readonly GamerProfile profile = new GamerProfile();

        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        public bool IsSignedInToLive
        {
            get { return false; }
        }

        public GamerProfile GetProfile()
        {
            return profile;
        }

        internal static void RaiseSignedIn(SignedInGamer gamer)
        {
            if (SignedIn != null)
                SignedIn(null, new SignedInEventArgs(gamer));
        }
    }

    /// <summary>The local profiles, indexed by controller; null where nobody is signed in.</summary>
    public class SignedInGamerCollection : IEnumerable<SignedInGamer>
    {
        readonly List<SignedInGamer> gamers = new List<SignedInGamer>();

        internal SignedInGamerCollection()
        {
            SignedInGamer local = new SignedInGamer();
            local.Gamertag = Environment.UserName;
            local.PlayerIndex = PlayerIndex.One;
            gamers.Add(local);
        }

        public SignedInGamer this[PlayerIndex index]
        {
            get { return gamers.Find(g => g.PlayerIndex == index); }
        }

        public IEnumerator<SignedInGamer> GetEnumerator()
        {
            return gamers.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public readonly SignedInGamer Gamer;

        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public readonly SignedInGamer Gamer;

        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }
    }

    /// <summary>Announces the local profile's sign-in on its first update.</summary>
    public class GamerServicesComponent : GameComponent
    {
        bool announced;

        public GamerServicesComponent(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            if (!announced)
            {
                announced = true;
                foreach (SignedInGamer g in Gamer.SignedInGamers)
                    SignedInGamer.RaiseSignedIn(g);
            }
            base.Update(gameTime);
        }
    }
}
