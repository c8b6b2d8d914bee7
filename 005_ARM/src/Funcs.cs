/*
 * Converts a code string to its label: "1" gives A+, "2" A-, "3" R+ and "4" R-; any other value,
 * null included, gives "?".
 */
using System.Drawing.Imaging;

namespace ARM
{
    class Funcs
    {
        public static string Dr2Str(string dr)
        {
            string res = "?";
            // Matching is exact, so " 1" or "01" also give "?".
            switch (dr)
            {
                case "1":
                    res = "A+";
                    break;
                case "2":
                    res = "A-";
                    break;
                case "3":
                    res = "R+";
                    break;
                case "4":
                    res = "R-";
                    break;
            }
            return res;
        }
    }
}
