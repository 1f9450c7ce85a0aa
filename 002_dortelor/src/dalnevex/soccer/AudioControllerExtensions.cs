/*
 * Adds a StopCategory extension that stops each audio item in a named category with the given
 * fade-out, and does nothing when the category does not exist.
 */
using dalnevex.soccer;

namespace dalnevex.soccer
{
    public static class AudioControllerExtensions
    {
        public static void StopCategory(this AudioController au, string category, float fadeOut)
        {
            if (AudioController.GetCategory(category) == null)
            {
                return;
            }

            AudioItem[] items = AudioController.GetCategory(category).AudioItems;
            foreach (AudioItem item in items)
            {
                AudioController.Stop(item.Name, fadeOut);
            }
        }
    }
}
