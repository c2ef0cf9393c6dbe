/*
 * Tests ConversionClassLibrary by driving it through the same SettingsAccess and UserMessages
 * helpers the example program uses, then reading back the target settings and the user messages.
 * The Convert helper builds a source dictionary from name=value strings, runs one conversion and
 * returns both results. The tests check which specifications are accepted, how a group is copied
 * with defaults and reports, which group is chosen from the source names, and that a library
 * object can be reused for a second conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obtanix;
using Obtanix.SettingsConversion;
using Xunit;

public class ConversionClassLibraryTests
{
    private static (Dictionary<string, string> Target, List<string> Messages) Convert(
        ConversionClassLibrary library, string specification, params string[] settings)
    {
        // Unlike the example program, this splits on every '=', so a value that itself contains
        // '=' is cut at its first '='; a repeated name makes ToDictionary throw.
        var access = new SettingsAccess(settings.Select(s => s.Split('=')).ToDictionary(p => p[0], p => p[1]));
        var messages = new UserMessages();
        library.Convert(specification, access, messages);
        return (access.Target, messages.Messages);
    }

    [Fact]
    public void NamesItsTargetAndTakesVersion16And14Only()
    {
        var library = new ConversionClassLibrary();
        Assert.Equal("ProTechSX 5418-3794B Version-19", library.Specification);
        Assert.True(library.CanConvertFrom("ProTechSX Version-16"));
        Assert.True(library.CanConvertFrom("ProTechSX Version-14"));
        Assert.False(library.CanConvertFrom("ProTechSX Version-19"));
        // Assert.Throws passes only if the thrown type is exactly Exception, not a subclass.
        Assert.Throws<Exception>(() => Convert(library, "ProTechSX Version-19", "_AnalogInputParams._Mode=2"));
    }

    [Fact]
    public void CopiesTheGroupSetsAMissingDefaultAndReportsItAndADroppedOne()
    {
        var (target, messages) = Convert(new ConversionClassLibrary(), "ProTechSX Version-14", "_AnalogInputParams._Mode=2", "_Other=5");
        // _Mode comes from the source, while _Offset is absent from it and gets its group default
        // "0".
        Assert.Equal(new Dictionary<string, string> { ["_AnalogInputParams._Mode"] = "2", ["_AnalogInputParams._Offset"] = "0" }, target);
        // The expected order matches ConversionManager: messages about missing settings come from
        // the group loop, which runs before the loop that reports dropped source names.
        Assert.Equal(2, messages.Count);
        Assert.Contains("_AnalogInputParams._Offset", messages[0]);
        Assert.Contains("_Other", messages[1]);
    }

    [Theory]
    [InlineData("_ValveTypeId._IdModuleVersion=1", "_ValveTypeId._IdValveType")]
    [InlineData("_ValveTypeId._IdModuleVersion=1 _AnalogInputParams._Mode=1", "_AnalogInputParams._Offset")]
    [InlineData("_AnalogInputParams._Mode=1 _LATControlParms._Par1DivLXTFast_Q23=1", "_LATControlParms._Par2DivLXTSlow_Q23")]
    public void TheGroupFollowsTheSourceNamesInTheirOrderOfPrecedence(string settings, string otherSettingOfTheGroup)
    {
        // Each row names setting names from several groups. When the expected other setting is
        // "0", the library has chosen that setting's group. Row 2 shows _AnalogInputParams winning
        // over _ValveTypeId. Row 3 shows _LATControlParms winning over _AnalogInputParams.
        var (target, _) = Convert(new ConversionClassLibrary(), "ProTechSX Version-16", settings.Split(' '));
        Assert.Equal("0", target[otherSettingOfTheGroup]);
    }

    [Fact]
    public void NoGroupsWritesNothing()
    {
        // _Other belongs to no known group, so nothing is written to the target and exactly one
        // message is expected.
        var (target, messages) = Convert(new ConversionClassLibrary(), "ProTechSX Version-16", "_Other=5");
        Assert.Empty(target);
        Assert.Single(messages);
    }

    [Fact]
    public void ASecondConvertConvertsItsOwnSource()
    {
        var library = new ConversionClassLibrary();
        Convert(library, "ProTechSX Version-16", "_AnalogInputParams._Mode=2");
        // The second call has a different specification and source on the same object. The value 3
        // must come from this call's source, not from anything left over from the first call.
        var (target, _) = Convert(library, "ProTechSX Version-14", "_ValveTypeId._IdModuleVersion=3");
        Assert.Equal("3", target["_ValveTypeId._IdModuleVersion"]);
    }

    [Fact]
    public void FindAssemblyReturnsNullForAnAssemblyNotInTheCommonDataFolder()
    {
        Assert.Null(ProTechSX54183794BVersion19Converter.FindAssembly(null, new ResolveEventArgs("Other.Assembly")));
    }
}
