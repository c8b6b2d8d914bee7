// Stand-in for the Guardant/HASP licence key (a hardware or network key device). No key is attached
// on this machine: the key is never found, it grants no program mask and holds no dates, so every
// licence check that reads it refuses.
using System;

namespace ARM
{
    public static class CheckHasp
    {
        public static bool useGuard;
        public static bool useNetworkHasp;
        /// <summary>Hands the network key manager its one-time value.</summary>
        public static Func<string> MagicProc;
        public static string ip;
        public static int port;

        public static bool HaspExists()
        {
            return false;
        }

        public static int getAppMask()
        {
            return 0;
        }

        public static DateTime getTechEndDate()
        {
            throw new InvalidOperationException("No licence key is attached");
        }

        public static bool isHaspTime()
        {
            return false;
        }

        public static int CheckHaspTimeExpiration()
        {
            return -1;
        }

        public static void HaspLogout()
        {
        }
    }
}
