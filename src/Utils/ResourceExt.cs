using System.Windows;

namespace Launcher.Extension.Utils
{
    public class ResourceExt
    {
        public static T Get<T>(string resourceName) where T : class
        {
            // Returns null when the resource is missing or isn't a T. Needs a running WPF
            // Application.
            return Application.Current.TryFindResource(resourceName) as T;
        }
    }
}
