// Does the settings conversion tool's part: args[0] is the source specification, the other
// arguments are the source settings as name=value.
using System;
using System.Linq;
using Obtanix;
using Obtanix.SettingsConversion;

ISettingsConversionLibrary2 library = new ConversionClassLibrary();
if (!library.CanConvertFrom(args[0]))
{
    Console.WriteLine(library.Specification + " is not converted from " + args[0]);
    return 1;
}
var settings = new SettingsAccess(args.Skip(1).Select(a => a.Split('=', 2)).ToDictionary(p => p[0], p => p[1]));
var messages = new UserMessages();
library.Convert(args[0], settings, messages);
foreach (string message in messages.Messages)
    Console.WriteLine(message);
foreach (var setting in settings.Target)
    Console.WriteLine(setting.Key + "=" + setting.Value);
return 0;
