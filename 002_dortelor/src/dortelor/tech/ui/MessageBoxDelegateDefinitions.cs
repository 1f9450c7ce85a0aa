/*
 * Delegate type for callbacks that receive a MessageBoxConfig.Button value.
 */
namespace dortelor.tech.ui
{
	public delegate void MessageBoxButtonCallback( MessageBoxConfig.Button button );
}
