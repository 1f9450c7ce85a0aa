/*
 * Public enum of four outcomes; NoError comes first, so the default value 0 means no error.
 */
namespace Swrve.Helpers
{
    public enum WwwDeducedError
    {
        NoError,
        NetworkError,
        ApplicationErrorHeader,
        ApplicationErrorBody
    }
}
