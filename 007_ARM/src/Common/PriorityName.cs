/*
 * Maps a ScriptResultPriority value to its display text from CommonResource through one static
 * switch.
 */
using ARM.Properties;

namespace ARM.Common
{
    public class PriorityName
    {
        /// <summary>
        /// Получения строкового эквивалента по его типу
        /// </summary>
        /// <param name="pr">Приоритет</param>
        /// <returns>Указанный приоритет в строковом эквиваленте</returns>
        public static string Get(ScriptResultPriority pr)
        {
            switch(pr)
            {
                case ScriptResultPriority.High:
                    return CommonResource.cScriptErrorPriorityHigh;
                case ScriptResultPriority.Middle:
                    return CommonResource.cScriptErrorPriorityMiddle;
                case ScriptResultPriority.Low:
                    return CommonResource.cScriptErrorPriorityLow;
                // Any value other than the three named ones, such as an undefined cast integer,
                // yields an empty string instead of an exception.
                default:
                    return string.Empty;
            }
        }
    }  
}
