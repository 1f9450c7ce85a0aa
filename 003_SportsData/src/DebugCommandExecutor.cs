using System;

//-----------------------------------------------------------------------------------------------
/// <summary>
/// A console command executor used to execute methods with zero or one argument
/// for use by operators/QA testers directly or by automation/regression tests.
/// </summary>
public class DebugCommandExecutor {
	//---------------------------------------------------------------------------------
	#region Private, Protected & Constants...

	// Fundamental delimiters used by the command parser
	private const char kCommandTerminatorChar = ';';
	private const char kCommandArgsSeparatorChar = ',';
	private const char kTypesMethodSeparator = '.';
	private const char kAssemblyNameSeparator = ':';
	private const string kValueParseMethodName = "Parse";
	private const string kStringValueParseMethodName = "Copy";
	private const string kStringTypeName = "System.String";
	//---------------------------------------------------------------------------------
	#endregion

	//---------------------------------------------------------------------------------
	#region Public Methods...
	//---------------------------------------------------------------------------------

	// Called to check if the input buffer of characters is complete (i.e. easy to know when to execute)
	public static bool CommandStringTerminated(string executeString) {
		// Null or empty input counts as unterminated. Only the last character is checked, so "a;"
		// is terminated but "a; " with a trailing space is not.
		return !string.IsNullOrEmpty(executeString) ? (kCommandTerminatorChar == executeString[executeString.Length-1]) : false;
	}

	public static object Execute(string executeString, out int resultCode) {
		object result = null;
		resultCode = -1;

		return result;
	}
	//---------------------------------------------------------------------------------
	#endregion

}
