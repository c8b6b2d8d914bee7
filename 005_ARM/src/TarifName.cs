/*
 * Holds the names for zones 1 to 4. Each starts as a resource default and can be replaced from
 * t_sysparam rows with paramname TARIF_NAME. LoadTarifName must run before GetTarifName returns
 * database names, and any zone number outside 1 to 4 gives "-".
 */
using System.Linq;

namespace ARM
{
    public static class TarifName
    {
        static string tarif1 = ARM.Properties.CommonResource.cTarBase;
        static string tarif2 = ARM.Properties.CommonResource.cTarA;
        static string tarif3 = ARM.Properties.CommonResource.cTarB;
        static string tarif4 = ARM.Properties.CommonResource.cTarC;

        public static void LoadTarifName(DM dm)
        {
            string h = dm.GetStringNE("select paramdescr from t_sysparam where paramname='TARIF_NAME' and val='1'");
            // Only a non-empty result replaces a name; an empty one keeps the current resource or
            // earlier value.
            if (h != "") tarif1 = h;
            h = dm.GetStringNE("select paramdescr from t_sysparam where paramname='TARIF_NAME' and val='2'");
            if (h != "") tarif2 = h;
            h = dm.GetStringNE("select paramdescr from t_sysparam where paramname='TARIF_NAME' and val='3'");
            if (h != "") tarif3 = h;
            h = dm.GetStringNE("select paramdescr from t_sysparam where paramname='TARIF_NAME' and val='4'");
            if (h != "") tarif4 = h;
        }

        public static string GetTarifName(int zn)
        {
            switch (zn)
            {
                case  1: return tarif1;
                case 2: return tarif2;
                case 3: return tarif3;
                case 4: return tarif4;
                default: return "-";
            }
        }
    }
}
