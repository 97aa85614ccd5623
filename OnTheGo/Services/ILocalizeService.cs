/*
 * Returns the current CultureInfo; the implementation decides how it is determined.
 */
using System.Globalization;

namespace OnTheGo.Services
{
    public interface ILocalizeService
    {
        CultureInfo GetCurrentCultureInfo();
    }
}
