/*
 * Declares one conversion operation that reports through the given user messages.
 */
using Obtanix.SettingsConversion;

namespace Obtanix
{
    public interface ISettingsConverter
    {
        void Convert(IUserMessages userMessages);
    }
}
