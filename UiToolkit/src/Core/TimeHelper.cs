/*
 * Checks whether a string is an hours:minutes:seconds time with hours up to 23 and minutes and
 * seconds up to 59.
 */
using System.Text.RegularExpressions;

namespace UiToolkit.Core
{
   public class TimeHelper
    {
       public static bool ValidateInputTimeString(string time)
       {
           // A single digit must be 1-9, so "00:30:00" passes but "0:30:00" fails.
           Regex reg = new Regex(@"^([1-9]|[0-1][0-9]|[2][0-3])(:)([1-9]|[0-5][0-9])(:)([1-9]|[0-5][0-9])$");
           if (!reg.IsMatch(time))
           {
               return false;
           }
           return true;
       }
    }
}
