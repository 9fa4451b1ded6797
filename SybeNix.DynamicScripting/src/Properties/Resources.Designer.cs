namespace SybeNix.DynamicScripting.Properties
{
	// Strongly typed access to Resources.resx (only the entries the code names).
	internal static class Resources
	{
		private static global::System.Resources.ResourceManager resourceMan;

		internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ??= new global::System.Resources.ResourceManager("SybeNix.DynamicScripting.Properties.Resources", typeof(Resources).Assembly);

		internal static global::System.Globalization.CultureInfo Culture { get; set; }

		internal static string DynamicScripting_SR_BaseInterpreter_Run_ErrorCompilingExpression => ResourceManager.GetString("DynamicScripting_SR_BaseInterpreter_Run_ErrorCompilingExpression", Culture);
		internal static string DynamicScripting_SR_BaseInterpreter_Run_ErrorExecutingScript => ResourceManager.GetString("DynamicScripting_SR_BaseInterpreter_Run_ErrorExecutingScript", Culture);
		internal static string DynamicScripting_SR_CompilingException_MakeSingleLineCompilerError_Error => ResourceManager.GetString("DynamicScripting_SR_CompilingException_MakeSingleLineCompilerError_Error", Culture);
		internal static string DynamicScripting_SR_RenderInterpreter_OnNeedInclude_UnknownMacroIncludeType => ResourceManager.GetString("DynamicScripting_SR_RenderInterpreter_OnNeedInclude_UnknownMacroIncludeType", Culture);
		internal static string DynamicScripting_Str_BaseInterpreter_BlockEnd => ResourceManager.GetString("DynamicScripting_Str_BaseInterpreter_BlockEnd", Culture);
		internal static string DynamicScripting_Str_BaseInterpreter_BlockStart => ResourceManager.GetString("DynamicScripting_Str_BaseInterpreter_BlockStart", Culture);
		internal static string DynamicScripting_Str_BaseInterpreter_HiddenLines => ResourceManager.GetString("DynamicScripting_Str_BaseInterpreter_HiddenLines", Culture);
		internal static string DynamicScripting_Str_BaseInterpreter_NestingDepthOfTheIncludesIsTooDeep => ResourceManager.GetString("DynamicScripting_Str_BaseInterpreter_NestingDepthOfTheIncludesIsTooDeep", Culture);
	}
}
