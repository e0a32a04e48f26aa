/*
 * Checks that the window named by App.xaml's StartupUri was compiled into the application
 * assembly, by looking for its .baml entry in the assembly's "g.resources" resource.
 */
using System.IO;
using System.Linq;
using System.Resources;
using System.Xml.Linq;
using Xunit;

namespace AlarmGate.Tests
{
    public class WindowTests
    {
        [Fact]
        public void StartupWindowMarkupIsWhereAppXamlPoints()
        {
            DirectoryInfo root = new DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory);
            // Climbs up from the test output directory to the first folder containing AlarmWPF; if
            // the drive root is reached first, Parent becomes null and the loop throws.
            while (!Directory.Exists(Path.Combine(root.FullName, "AlarmWPF")))
                root = root.Parent;
            string startup = (string)XDocument.Load(Path.Combine(root.FullName, "AlarmWPF", "App.xaml")).Root.Attribute("StartupUri");
            // Compiled XAML is stored under a lowercase .baml key, so "Views/Main.xaml" would
            // become "views/main.baml".
            string baml = Path.ChangeExtension(startup, ".baml").ToLowerInvariant();

            using (Stream stream = typeof(AlarmWPF.Tag).Assembly.GetManifestResourceStream("AlarmWPF.g.resources"))
            using (ResourceReader resources = new ResourceReader(stream))
            {
                Assert.Contains(baml, resources.Cast<System.Collections.DictionaryEntry>().Select(entry => (string)entry.Key));
            }
        }
    }
}
