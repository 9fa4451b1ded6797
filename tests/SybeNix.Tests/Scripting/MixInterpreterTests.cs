/*
 * Tests MixInterpreter on templates that mix literal text with "[$= expr $]" output blocks, "[$
 * code $]" blocks and scriptInclude tags. The Includes user supplies an advanced library with a
 * helper method and answers include requests. The include "loop" returns a tag that includes
 * itself, and any other name returns a loop that prints 123.
 */
using System;
using SybeNix.DynamicScripting.Code.Core;
using Xunit;

namespace SybeNix.Tests.Scripting;

public sealed class MixInterpreterTests
{
    private sealed class Includes : IInterpreterUser
    {
        public string GetAdvancedLibrary() => "static string twice(string s) { return s + s; }";

        public string OnNeedInclude(string includeType, string includeName) =>
            includeName == "loop" ? "[scriptInclude type=\"file\" source=\"loop\"/]" : "[$ for (var i = 1; i <= 3; i++) { $][$= i $][$ } $]";
    }

    [Fact]
    public void RendersTextCodeAndInclude()
    {
        using var interpreter = new MixInterpreter(new Includes());
        // twice("ab") prints "abab", the include named counter prints "123", and the newline in
        // the text comes out as Environment.NewLine.
        interpreter.SetTextToRun("Hello \"[$= twice(\"ab\") $]\"\n[scriptInclude type=\"file\" source=\"counter\"/]!");

        Assert.Equal("Hello \"abab\"" + Environment.NewLine + "123!", interpreter.Run());
    }

    [Fact]
    public void BackslashesInTextArePrintedAsTheyAre()
    {
        using var interpreter = new MixInterpreter();
        interpreter.SetTextToRun(@"Saved to C:\temp\new [$= 1 $]");

        // Backslash sequences such as \t and \n in literal text are printed unchanged, not treated
        // as escapes.
        Assert.Equal(@"Saved to C:\temp\new 1", interpreter.Run());
    }

    [Fact]
    public void CompileErrorCarriesTheCompilerMessage()
    {
        using var interpreter = new MixInterpreter();
        interpreter.SetTextToRun("[$= undefinedName $]");

        var exception = Assert.Throws<CompilingException>(() => interpreter.Run());
        // CS0103 is the C# compiler's error for a name that does not exist in the current context.
        Assert.Contains("CS0103", exception.Message);
    }

    [Fact]
    public void IncludeThatIncludesItselfStopsAtTheNestingLimit()
    {
        using var interpreter = new MixInterpreter(new Includes());

        // The "loop" include keeps including itself until the nesting is refused with an
        // ApplicationException, which already happens in SetTextToRun.
        Assert.Throws<ApplicationException>(() => interpreter.SetTextToRun("[scriptInclude type=\"file\" source=\"loop\"/]"));
    }
}
