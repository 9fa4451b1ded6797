#pragma warning disable 1591, 419

namespace System.Text.RegularExpressions.Generated
{
    using System;
    using System.Text.RegularExpressions;

    /// <summary>Custom Regex source-generator output for `^[a-f0-9]{7,40}$`.</summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Text.RegularExpressions.Generator", "10.0.15.3008")]
    internal sealed class GitCommitIdRegex : Regex
    {
        /// <summary>Initializes the instance.</summary>
        private GitCommitIdRegex()
        {
            pattern = "^[a-f0-9]{7,40}$";
            roptions = RegexOptions.CultureInvariant;
            Regex.ValidateMatchTimeout(Utilities.s_defaultTimeout);
            internalMatchTimeout = Utilities.s_defaultTimeout;
            factory = new RunnerFactory();
            capsize = 1;
        }

        /// <summary>Cached, thread-safe singleton instance.</summary>
        internal static readonly GitCommitIdRegex Instance = new GitCommitIdRegex();

        /// <summary>Provides a factory for creating <see cref="Regex"/> instances to be used by methods on <see cref="Regex"/>.</summary>
        private sealed class RunnerFactory : RegexRunnerFactory
        {
            /// <summary>Creates an instance of a <see cref="RegexRunner"/> used by methods on <see cref="Regex"/>.</summary>
            protected override RegexRunner CreateInstance() => new Runner();

            /// <summary>Provides the runner that contains the custom logic implementing the specified regular expression.</summary>
            private sealed class Runner : RegexRunner
            {
                /// <summary>Scan the <paramref name="inputSpan"/> starting from <c>base.runtextstart</c> for the next match.</summary>
                /// <param name="inputSpan">The text being scanned by the regular expression.</param>
                protected override void Scan(ReadOnlySpan<char> inputSpan)
                {
                    if (TryFindNextPossibleStartingPosition(inputSpan) && !TryMatchAtCurrentPosition(inputSpan))
                    {
                        runtextpos = inputSpan.Length;
                    }
                }

                /// <summary>Search <paramref name="inputSpan"/> starting from base.runtextpos for the next location a match could possibly start.</summary>
                /// <param name="inputSpan">The text being scanned by the regular expression.</param>
                /// <returns><see langword="true"/> if a possible match was found; otherwise, <see langword="false"/> if no more matches are possible.</returns>
                private bool TryFindNextPossibleStartingPosition(ReadOnlySpan<char> inputSpan)
                {
                    int pos = runtextpos;
                    if (pos <= inputSpan.Length - 7 &&
                                pos == 0
                        )
                    {
                        return true;
                    }

                    runtextpos = inputSpan.Length;
                    return false;
                }

                /// <summary>Determine whether <paramref name="inputSpan"/> at <c>base.runtextpos</c> is a match for the regular expression.</summary>
                /// <param name="inputSpan">The text being scanned by the regular expression.</param>
                /// <returns><see langword="true"/> if the regular expression matches at the current position; otherwise, <see langword="false"/>.</returns>
                private bool TryMatchAtCurrentPosition(ReadOnlySpan<char> inputSpan)
                {
                    // Required range: 7 to 40
                    int pos = runtextpos;
                    int matchStart = pos;
                    ReadOnlySpan<char> slice = inputSpan.Slice(pos);
                    if (pos != 0)
                        return false;

                    int iteration = 0;
                    while (iteration < 40)
                    {
                        if ((uint)iteration >= (uint)slice.Length)
                        {
                            break;
                        }

                        char ch = slice[iteration];
                        if (
                            !char.IsAsciiHexDigitLower(ch)
                            )
                        {
                            break;
                        }

                        iteration++;
                    }
                    if (iteration < 7)
                        return false;

                    slice = slice.Slice(iteration);
                    pos += iteration;
                    // Match at EOF or if on a newline at end of string
                    if ((pos < inputSpan.Length - 1) || ((uint)pos < (uint)inputSpan.Length && inputSpan[pos] != '\n'))
                        return false;

                    runtextpos = pos;
                    Capture(0, matchStart, pos);
                    return true;
                }
            }
        }
    }

    /// <summary>Custom Regex source-generator output for `<|>|(?:[a-z][a-z0-9+.-]*:)?//|www\.|\]\s*\(`.</summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Text.RegularExpressions.Generator", "10.0.15.3008")]
    internal sealed class UrlDetectorRegex : Regex
    {
        /// <summary>Initializes the instance.</summary>
        private UrlDetectorRegex()
        {
            pattern = "<|>|(?:[a-z][a-z0-9+.-]*:)?//|www\\.|\\]\\s*\\(";
            roptions = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
            Regex.ValidateMatchTimeout(Utilities.s_defaultTimeout);
            internalMatchTimeout = Utilities.s_defaultTimeout;
            factory = new RunnerFactory();
            capsize = 1;
        }

        /// <summary>Cached, thread-safe singleton instance.</summary>
        internal static readonly UrlDetectorRegex Instance = new UrlDetectorRegex();

        /// <summary>Provides a factory for creating <see cref="Regex"/> instances to be used by methods on <see cref="Regex"/>.</summary>
        private sealed class RunnerFactory : RegexRunnerFactory
        {
            /// <summary>Creates an instance of a <see cref="RegexRunner"/> used by methods on <see cref="Regex"/>.</summary>
            protected override RegexRunner CreateInstance() => new Runner();

            /// <summary>Provides the runner that contains the custom logic implementing the specified regular expression.</summary>
            private sealed class Runner : RegexRunner
            {
                /// <summary>Scan the <paramref name="inputSpan"/> starting from <c>base.runtextstart</c> for the next match.</summary>
                /// <param name="inputSpan">The text being scanned by the regular expression.</param>
                protected override void Scan(ReadOnlySpan<char> inputSpan)
                {
                    while (TryFindNextPossibleStartingPosition(inputSpan))
                    {
                        if (TryMatchAtCurrentPosition(inputSpan) || runtextpos == inputSpan.Length)
                        {
                            break;
                        }
                        runtextpos++;
                        if (Utilities.s_hasTimeout)
                        {
                            CheckTimeout();
                        }
                    }
                }

                /// <summary>Search <paramref name="inputSpan"/> starting from base.runtextpos for the next location a match could possibly start.</summary>
                /// <param name="inputSpan">The text being scanned by the regular expression.</param>
                /// <returns><see langword="true"/> if a possible match was found; otherwise, <see langword="false"/> if no more matches are possible.</returns>
                private bool TryFindNextPossibleStartingPosition(ReadOnlySpan<char> inputSpan)
                {
                    int pos = runtextpos;
                    if ((uint)pos < (uint)inputSpan.Length)
                    {
                        int offset = inputSpan.Slice(pos).IndexOfAny(Utilities.s_nonAscii_E932D5770B5FF1B651F30EAEDF03F8E8574A500B9EA7D634CAD528E37F9544A8);
                        if (offset >= 0)
                        {
                            runtextpos = pos + offset;
                            return true;
                        }
                    }
                    runtextpos = inputSpan.Length;
                    return false;
                }

                /// <summary>Determine whether <paramref name="inputSpan"/> at <c>base.runtextpos</c> is a match for the regular expression.</summary>
                /// <param name="inputSpan">The text being scanned by the regular expression.</param>
                /// <returns><see langword="true"/> if the regular expression matches at the current position; otherwise, <see langword="false"/>.</returns>
                private bool TryMatchAtCurrentPosition(ReadOnlySpan<char> inputSpan)
                {
                    // Branch node 1
                    int pos = runtextpos;
                    int matchStart = pos;
                    char ch;
                    int iterationLocal = 0, capturepos = 0, startingCapturepos = 0;
                    ReadOnlySpan<char> slice = inputSpan.Slice(pos);
                    int startingPos = pos;
                    if (!slice.IsEmpty && ((ch = slice[0]) == '<' || ch == '>'))
                    {
                        pos++;
                        slice = inputSpan.Slice(pos);
                    }
                    else
                    {
                        bool matched = false;

                        // Optional (greedy).
                        pos = startingPos;
                        slice = inputSpan.Slice(pos);
                        startingCapturepos = capturepos;
                        iterationLocal = 0;
                        bool schemeMatched = false;
                        for (; ; )
                        {
                            Utilities.StackPush(ref runstack, ref capturepos, pos);
                            iterationLocal++;
                            if (slice.IsEmpty)
                            {
                                break;
                            }
                            ch = slice[0];
                            // The scheme starts with a letter a-z (case-insensitive).
                            if (ch >= 128 ? !RegexRunner.CharInClass(ch, "\0\u0006\0A[a{KÅ") : !char.IsAsciiLetter(ch))
                            {
                                break;
                            }

                            ReadOnlySpan<char> tmpSlice = slice.Slice(1);
                            int tmpLoopIndex0 = tmpSlice.IndexOfAnyExcept(Utilities.s_nonAscii_C9FE5EC6CF0C687021048513924484D4FA217668F9D6B6C46C931D21E04DF19C);
                            if (tmpLoopIndex0 < 0)
                            {
                                tmpLoopIndex0 = slice.Length - 1;
                            }

                            slice = slice.Slice(tmpLoopIndex0);
                            pos += tmpLoopIndex0;
                            if ((uint)slice.Length < 2 || slice[1] != ':')
                            {
                                break;
                            }

                            pos += 2;
                            slice = inputSpan.Slice(pos);
                            if (iterationLocal != 0)
                            {
                                schemeMatched = true;
                                break;
                            }
                        }

                        bool tryDoubleSlash = true;
                        if (!schemeMatched)
                        {
                            iterationLocal--;
                            if (iterationLocal < 0)
                            {
                                tryDoubleSlash = false;
                            }
                            else
                            {
                                capturepos--;
                                pos = runstack[capturepos];
                                slice = inputSpan.Slice(pos);
                            }
                        }

                        if (tryDoubleSlash)
                        {
                            capturepos = startingCapturepos;
                            if (slice.StartsWith("//"))
                            {
                                pos += 2;
                                slice = inputSpan.Slice(pos);
                                matched = true;
                            }
                        }

                        if (!matched)
                        {
                            pos = startingPos;
                            slice = inputSpan.Slice(pos);
                            if ((uint)slice.Length >= 4 && slice.StartsWith("www.", StringComparison.OrdinalIgnoreCase))
                            {
                                pos += 4;
                                slice = inputSpan.Slice(pos);
                            }
                            else
                            {
                                pos = startingPos;
                                slice = inputSpan.Slice(pos);
                                if (slice.IsEmpty || slice[0] != ']')
                                    return false;

                                int tmpLoopIndex1 = 1;
                                while ((uint)tmpLoopIndex1 < (uint)slice.Length && char.IsWhiteSpace(slice[tmpLoopIndex1]))
                                {
                                    tmpLoopIndex1++;
                                }

                                slice = slice.Slice(tmpLoopIndex1);
                                pos += tmpLoopIndex1;
                                if (slice.IsEmpty || slice[0] != '(')
                                    return false;

                                pos++;
                                slice = inputSpan.Slice(pos);
                            }
                        }
                    }

                    runtextpos = pos;
                    Capture(0, matchStart, pos);
                    return true;
                }
            }
        }
    }

    /// <summary>Helper methods used by generated <see cref="Regex"/>-derived implementations.</summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Text.RegularExpressions.Generator", "10.0.15.3008")]
    internal static class Utilities
    {
        /// <summary>Default timeout value set in <see cref="AppContext"/>, or <see cref="Regex.InfiniteMatchTimeout"/> if none was set.</summary>
        internal static readonly TimeSpan s_defaultTimeout = AppContext.GetData("REGEX_DEFAULT_MATCH_TIMEOUT") is TimeSpan timeout ? timeout : Regex.InfiniteMatchTimeout;

        /// <summary>Whether <see cref="s_defaultTimeout"/> is non-infinite.</summary>
        internal static readonly bool s_hasTimeout = s_defaultTimeout != Regex.InfiniteMatchTimeout;

        /// <summary>Supports searching for characters in or not in "0123456789abcdef".</summary>
        internal static readonly System.Buffers.SearchValues<char> s_asciiHexDigitsLower = System.Buffers.SearchValues.Create("0123456789abcdef");

        /// <summary>Supports searching for characters in or not in " -.0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz".</summary>
        internal static readonly System.Buffers.SearchValues<char> s_ascii_160FF03FEFFFF87FEFFFF07 = System.Buffers.SearchValues.Create(" -.0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz");

        /// <summary>Supports searching for characters in or not in "*/:?[\]".</summary>
        internal static readonly System.Buffers.SearchValues<char> s_ascii_8400840000003800000000 = System.Buffers.SearchValues.Create("*/:?[\\]");

        /// <summary>Supports searching for the specified strings.</summary>
        internal static readonly System.Buffers.SearchValues<string> s_indexOfString_BB1C8D594CD963F65D3EAF61D3D969FEE92730B1764726818716F84676CA8389 = System.Buffers.SearchValues.Create(["{{"], StringComparison.Ordinal);

        /// <summary>Supports searching for characters in or not in "+-.0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyzK".</summary>
        internal static readonly System.Buffers.SearchValues<char> s_nonAscii_C9FE5EC6CF0C687021048513924484D4FA217668F9D6B6C46C931D21E04DF19C = System.Buffers.SearchValues.Create("+-.0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyzK");

        /// <summary>Supports searching for characters in or not in "/<>ABCDEFGHIJKLMNOPQRSTUVWXYZ]abcdefghijklmnopqrstuvwxyzK".</summary>
        internal static readonly System.Buffers.SearchValues<char> s_nonAscii_E932D5770B5FF1B651F30EAEDF03F8E8574A500B9EA7D634CAD528E37F9544A8 = System.Buffers.SearchValues.Create("/<>ABCDEFGHIJKLMNOPQRSTUVWXYZ]abcdefghijklmnopqrstuvwxyzK");

        /// <summary>Supports searching for whitespace characters.</summary>
        internal static readonly System.Buffers.SearchValues<char> s_whitespace = System.Buffers.SearchValues.Create("\t\n\v\f\r \u0085\u00a0\u1680\u2000\u2001\u2002\u2003\u2004\u2005\u2006\u2007\u2008\u2009\u200a\u2028\u2029\u202f\u205f\u3000");

        /// <summary>Searches for the first index of any character outside <see cref="s_ascii_160FF03FEFFFF87FEFFFF07"/> that also belongs to the additional set, or -1 if there is none.</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        internal static int IndexOfNonAsciiOrAny_5E2E6EEF6B5A7EF33610E7BA723EB3A2522C88FCB7169CE6BCFEE4BD5105EA04(this ReadOnlySpan<char> span)
        {
            int offset = span.IndexOfAnyExcept(s_ascii_160FF03FEFFFF87FEFFFF07);
            if ((uint)offset < (uint)span.Length)
            {
                if (char.IsAscii(span[offset]))
                {
                    return offset;
                }

                do
                {
                    char ch = span[offset];
                    if (ch < 128 ? ((""[ch >> 4] & (1 << (ch & 0xF))) != 0) : RegexRunner.CharInClass(ch, ""))
                    {
                        return offset;
                    }

                    offset++;
                }
                while ((uint)offset < (uint)span.Length);
            }

            return -1;
        }

        /// <summary>
        /// Push the specified <paramref name="arg0"/> into the backtracking stack, resizing it if necessary.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        internal static void StackPush(ref int[] stack, ref int pos, int arg0)
        {
            int[] s = stack;
            int i = pos;
            if ((uint)i < (uint)s.Length)
            {
                s[i] = arg0;
                pos = i + 1;
            }
            else
            {
                StackGrow(ref stack, ref pos, arg0);

                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                static void StackGrow(ref int[] stack, ref int pos, int arg0)
                {
                    Array.Resize(ref stack, (pos << 1));
                    StackPush(ref stack, ref pos, arg0);
                }
            }
        }
    }
}

#pragma warning restore 1591, 419
