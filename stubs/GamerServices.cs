/*
 * Stand-in for the Xbox GamerServices (sign-in and purchase services, not to be had here).
 * Guide.IsTrialMode always answers true: the game is not bought. ShowSignIn signs a local profile
 * in on the first pads that have none, at once, with no guide shown.
 */
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        public static bool IsTrialMode
        {
            get { return true; }
        }

        public static bool IsVisible { get; private set; }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            for (int i = 0; i < 4 && paneCount > 0; i++)
            {
                if (Gamer.SignedInGamers[(PlayerIndex)i] == null)
                {
                    Gamer.SignedInGamers.SignIn((PlayerIndex)i);
                    paneCount--;
                }
            }
        }
    }

    public class Gamer
    {
        public string Gamertag { get; private set; }

        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();

        internal Gamer(string gamertag)
        {
            Gamertag = gamertag;
        }
    }

    public class SignedInGamerCollection
    {
        readonly Gamer[] gamers = new Gamer[4];

        /// <summary>
        /// The gamer signed in on that pad, or null.
        /// </summary>
        public Gamer this[PlayerIndex index]
        {
            get { return gamers[(int)index]; }
        }

        internal void SignIn(PlayerIndex index)
        {
            gamers[(int)index] = new Gamer("Player" + ((int)index + 1));
        }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
