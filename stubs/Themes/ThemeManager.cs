// Stand-in for the WPF Themes library (Themes.ThemeManager, whose theme dictionaries such as
// "ExpressionDark" ship as compiled resources): no package serves it. This small replacement loads
// a theme kept as a loose XAML file <dir>/Themes/<themeName>.xaml when it is there, and otherwise
// gives an empty dictionary, so the program starts with the default WPF look.
namespace Themes
{
    using System.IO;
    using System.Windows;
    using System.Windows.Markup;

    public static class ThemeManager
    {
        public static ResourceDictionary GetThemeResourceDictionary(string dir, string themeName)
        {
            string path = Path.Combine(Path.Combine(dir ?? string.Empty, "Themes"), themeName + ".xaml");
            if (File.Exists(path))
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    ResourceDictionary dictionary = XamlReader.Load(stream) as ResourceDictionary;
                    if (dictionary != null)
                    {
                        return dictionary;
                    }
                }
            }

            return new ResourceDictionary();
        }
    }
}
