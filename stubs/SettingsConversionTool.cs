// Stand-in for the settings conversion tool and its shared helper library 9927-1837C: the
// interfaces and settings the tool hands in, and the conversion manager with its .sid reader.
using System;
using System.Collections.Generic;
using System.IO;
using Obtanix.SidAnalyzer;

namespace Obtanix.SettingsConversion
{
    public interface ISettingsConversionLibrary2
    {
        string Specification { get; }
        bool CanConvertFrom(string sidSpecification);
        void Convert(string sidSpecification, ISettingsAccess2 settingsAccess, IUserMessages userMessages);
    }

    public interface ISettingsAccess2
    {
        ICollection<string> SourceSettingNames { get; }
        string GetSourceValue(string name);
        void SetTargetValue(string name, string value);
    }

    public interface IUserMessages
    {
        void Add(string message);
    }

    public class SettingsAccess(Dictionary<string, string> source) : ISettingsAccess2
    {
        public Dictionary<string, string> Target = new Dictionary<string, string>();

        public ICollection<string> SourceSettingNames => source.Keys;

        public string GetSourceValue(string name) => source[name];

        public void SetTargetValue(string name, string value) => Target[name] = value;
    }

    public class UserMessages : IUserMessages
    {
        public List<string> Messages = new List<string>();

        public void Add(string message) => Messages.Add(message);
    }

    public record ConverterData(string TargetSidFile, string SourceSidSpecification, string SettingsGroup);

    public class ConversionManager(ConverterData data, ISettingsAccess2 settings, IUserMessages messages)
    {
        public void ConvertParameters()
        {
            var groups = SidFile.Read(Path.Combine(AppContext.BaseDirectory, data.TargetSidFile));
            if (!groups.TryGetValue(data.SettingsGroup, out var group))
            {
                messages.Add("\"" + data.SettingsGroup + "\" is no group of " + data.TargetSidFile + ": nothing converted");
                return;
            }
            foreach (var setting in group)
            {
                if (settings.SourceSettingNames.Contains(setting.Key))
                {
                    settings.SetTargetValue(setting.Key, settings.GetSourceValue(setting.Key));
                }
                else
                {
                    settings.SetTargetValue(setting.Key, setting.Value);
                    messages.Add(setting.Key + " is not in " + data.SourceSidSpecification + ": set to its default " + setting.Value);
                }
            }
            foreach (string name in settings.SourceSettingNames)
            {
                if (!group.ContainsKey(name))
                    messages.Add(name + " is not in \"" + data.SettingsGroup + "\": dropped");
            }
        }
    }
}

namespace Obtanix.SidAnalyzer
{
    public static class SidFile
    {
        /// <summary>
        /// Reads the groups of a .sid file: a [group] line opens a group, name=default lines list its settings.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> Read(string path)
        {
            var groups = new Dictionary<string, Dictionary<string, string>>();
            Dictionary<string, string> group = null;
            foreach (string line in File.ReadAllLines(path))
            {
                string text = line.Trim();
                string[] pair = text.Split('=', 2);
                if (text.StartsWith("["))
                    groups[text.Trim('[', ']')] = group = new Dictionary<string, string>();
                else if (pair.Length == 2)
                    group[pair[0]] = pair[1];
            }
            return groups;
        }
    }
}
