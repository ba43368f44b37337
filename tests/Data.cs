using System.IO;
using System.Xml;
using OrderElicitation.DataModelAdapter;
using SpaceTime.DataModel;
using Xunit;

// The elicitors' list length is static and the form needs one message loop at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OrderElicitation.Tests {
    /// <summary>
    /// Copies of the shipped sample data file, with optional text replacements, loaded as the
    /// program loads them.
    /// </summary>
    static class Data {
        public static string Copy(params string[] replacements) {
            string text = File.ReadAllText(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "vendors.xml"));
            for (int i = 0; i < replacements.Length; i += 2) {
                Assert.Contains(replacements[i], text);
                text = text.Replace(replacements[i], replacements[i + 1]);
            }
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }

        public static VendorsManagerAdapter Load(params string[] replacements) {
            return new VendorsManagerAdapter(new SpaceTimeDataAdapterImpl(Copy(replacements)));
        }

        /// <summary>The first question whose text holds every one of the parts.</summary>
        public static XmlElement Question(XmlDocument d, params string[] parts) {
            foreach (XmlElement q in d.GetElementsByTagName("q")) {
                string text = q["questionText"].InnerText;
                bool all = true;
                foreach (string part in parts)
                    all = all && text.Contains(part);
                if (all)
                    return q;
            }
            Assert.Fail("no question with " + string.Join(", ", parts));
            return null;
        }

        /// <summary>Sets the text of the question's n-th answer element.</summary>
        public static void Answer(XmlElement q, int n, string text) {
            q.GetElementsByTagName("a")[n].InnerText = text;
        }
    }
}
