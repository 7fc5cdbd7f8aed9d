/*
 * Extension form of Localizator.GetText; a key without text returns itself.
 */
namespace Dordevel.Helpers.Extensions
{
    public static class LocalizationExtensions
    {
        public static string localized(this string key)
        {
            return Localizator.GetText(key);
        }
    }
}
