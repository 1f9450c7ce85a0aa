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

	// Runs "[Assembly:]Namespace.Type.Method[,argument];", a public static method; the argument is
	// made with the parameter type's Parse (string's Copy). resultCode is 0 when the method ran.
	public static object Execute(string executeString, out int resultCode) {
		object result = null;
		resultCode = -1;

		if (!CommandStringTerminated(executeString)) {
			return result;
		}
		string[] parts = executeString.Substring(0, executeString.Length - 1).Split(kCommandArgsSeparatorChar);
		string target = parts[0].Trim();
		int assemblyEnd = target.IndexOf(kAssemblyNameSeparator);
		string assemblyName = 0 <= assemblyEnd ? target.Substring(0, assemblyEnd) : null;
		target = target.Substring(assemblyEnd + 1);
		int methodStart = target.LastIndexOf(kTypesMethodSeparator);
		if (methodStart <= 0 || 2 < parts.Length) {
			return result;
		}
		string typeName = target.Substring(0, methodStart);
		Type type = null;
		foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
			if (null == type && (null == assemblyName || assembly.GetName().Name == assemblyName)) {
				type = assembly.GetType(typeName);
			}
		}
		string methodName = target.Substring(methodStart + 1);
		System.Reflection.MethodInfo method = null != type ? Array.Find(type.GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static),
			m => m.Name == methodName && m.GetParameters().Length == parts.Length - 1) : null;
		if (null == method) {
			return result;
		}
		object[] args = new object[parts.Length - 1];
		if (1 == args.Length) {
			Type argType = method.GetParameters()[0].ParameterType;
			string parseName = kStringTypeName == argType.FullName ? kStringValueParseMethodName : kValueParseMethodName;
			args[0] = argType.GetMethod(parseName, new Type[] { typeof(string) }).Invoke(null, new object[] { parts[1].Trim() });
		}
		result = method.Invoke(null, args);
		resultCode = 0;

		return result;
	}
	//---------------------------------------------------------------------------------
	#endregion

}
