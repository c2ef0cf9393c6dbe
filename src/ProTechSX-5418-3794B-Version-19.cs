/*
 * ConversionClassLibrary maps source specification strings to handlers. Both registered source
 * versions map to the same handler. That handler builds a new ProTechSX54183794BVersion19Converter
 * for each call and runs it. The converter picks a settings group by testing for marker setting
 * names in a fixed priority order. It then passes a fixed sid file name, the source specification
 * and that group to ConversionManager, which converts the parameters. Constructing a converter
 * also hooks FindAssembly into assembly resolution, so a helper library can be loaded from the
 * common application data folder.
 */
using System;
using System.Collections.Generic;
using Obtanix.SettingsConversion;
using Obtanix.SidAnalyzer;
using System.Reflection;
using System.IO;

namespace Obtanix
{
    public class ConversionClassLibrary : ISettingsConversionLibrary2
    {
        private const string TargetSpecification = "ProTechSX 5418-3794B Version-19";
        private ProTechSX54183794BVersion19Converter _ProTechSX54183794BVersion19Converter;
        /// <summary>
        /// Keys are source specification strings, matched exactly with the default comparer;
        /// CanConvertFrom and Convert both consult this table, so a source is convertible only if
        /// it is registered here.
        /// </summary>
        private Dictionary<string, Action<string, ISettingsAccess2, IUserMessages>> _conversionClasses =
            new Dictionary<string, Action<string, ISettingsAccess2, IUserMessages>>();

        public ConversionClassLibrary()
        {
            // Both source versions share one handler, which receives the original key as
            // sidSpecification and so can tell them apart.
            _conversionClasses.Add("ProTechSX Version-16", ExecuteProTechSX54183794BVersion19Converter);
            _conversionClasses.Add("ProTechSX Version-14", ExecuteProTechSX54183794BVersion19Converter);
        }

        #region ISettingsConversionLibrary Members

        public string Specification
        {
            get { return TargetSpecification; }
        }

        public bool CanConvertFrom(string sidSpecification)
        {
            return (_conversionClasses.ContainsKey(sidSpecification));
        }

        public void Convert(string sidSpecification, ISettingsAccess2 settingsAccess, IUserMessages userMessages)
        {
            // Any specification not registered in the constructor ends here with an exception,
            // before any handler runs.
            if (!_conversionClasses.ContainsKey(sidSpecification))
            {
                throw new Exception();
            }
            _conversionClasses[sidSpecification](sidSpecification, settingsAccess, userMessages);
        }

        #endregion

        private void ExecuteProTechSX54183794BVersion19Converter(string sidSpecification, ISettingsAccess2 settingsAccess, IUserMessages userMessages)
        {
            // Each call builds its converter from the sidSpecification and settingsAccess it is given.
            _ProTechSX54183794BVersion19Converter = new ProTechSX54183794BVersion19Converter(sidSpecification, settingsAccess);
            _ProTechSX54183794BVersion19Converter.Convert(userMessages);
        }
    }

    public class ProTechSX54183794BVersion19Converter : ISettingsConverter
    {
        private readonly string _sourceSidSpecification;
        private readonly ISettingsAccess2 _settingsAccess;
        private IUserMessages _userMessages;

        /// <summary>
        /// This value is kept when none of the three marker setting names is present in the source.
        /// </summary>
        private string _settingsGroup = "No Groups";

        public ProTechSX54183794BVersion19Converter(string sourceSidSpecification, ISettingsAccess2 settingsAccess)
        {
            _sourceSidSpecification = sourceSidSpecification;
            _settingsAccess = settingsAccess;
            // The handler is registered on construction, before Convert runs, so the helper
            // library can be resolved while the conversion executes; each new instance adds the
            // static handler again.
            AppDomain.CurrentDomain.AssemblyResolve += FindAssembly;
        }

        public static Assembly FindAssembly(object sender, ResolveEventArgs args)
        {
            // Only a request for the helper library itself is answered, and only when its file exists.
            string name = new AssemblyName(args.Name).Name;
            // The path is the common application data folder joined by plain string concatenation
            // with a fixed relative path that uses backslash separators.
            string file = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Obtanix\ToolKit\SettingsConversion\9927-1837C.dll";
            if (name != "9927-1837C" || !File.Exists(file))
                return null;
            return Assembly.LoadFrom(file);
        }

        public void Convert(IUserMessages userMessages)
        {
            _userMessages = userMessages;
            //Determine converter data setting based on source setting names
            if (_settingsAccess.SourceSettingNames.Contains("_LATControlParms._Par1DivLXTFast_Q23"))
            {
                _settingsGroup = "Software update settings";
            }
            else
            {
                if (_settingsAccess.SourceSettingNames.Contains("_AnalogInputParams._Mode"))
                {
                    _settingsGroup = "Customer DVP Settings";
                }
                else
                {
                    if (_settingsAccess.SourceSettingNames.Contains("_ValveTypeId._IdModuleVersion"))
                    {
                        _settingsGroup = "DVP Valve Settings";
                    }
                }
            }
            // The target sid file name is fixed, while the source specification and the group
            // chosen above vary per call.
            ConverterData converterData = new ConverterData("5418-3794 B.sid",
                                                            _sourceSidSpecification, _settingsGroup);

            ConversionManager conversionManager = new ConversionManager(converterData, _settingsAccess, _userMessages);
            conversionManager.ConvertParameters();            
        }
    }
}
