/*
 * Contract for reading and writing string environment values by key.
 */
using System;

namespace SybeNix.RuntimeFrontend.Environment
{
    public interface IFrontendEnvironment
    {
        public string GetValue(string key);
        public void SetValue(string key, string value);
    }
}
