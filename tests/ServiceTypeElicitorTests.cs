/*
 * Checks ServiceTypeElicitor on the sample data: straw is asked about before tarp, and a limit of
 * 1 keeps only the straw question. An answer written into the document and passed to
 * interpretAnswers is recorded, and that question drops out of the next set.
 */
using System.Collections;
using System.Xml;
using OrderElicitation.DataModelAdapter;
using Xunit;

namespace OrderElicitation.Tests {
    public class ServiceTypeElicitorTests {
        /// <summary>
        /// The question texts in document order, for comparing whole lists.
        /// </summary>
        static string[] Texts(XmlDocument d) {
            ArrayList texts = new ArrayList();
            foreach (XmlElement q in d.GetElementsByTagName("q"))
                texts.Add(q["questionText"].InnerText);
            return (string[]) texts.ToArray(typeof(string));
        }

        [Fact]
        public void CheaperItemsAreAskedAboutBestFirst() {
            VendorsManagerAdapter vi = Data.Load();
            Assert.Equal(new string[] {"Does straw support service feed?", "Does tarp support service feed?"},
                Texts(new ServiceTypeElicitor().getQuestions(vi, 50)));
            Assert.Equal(new string[] {"Does straw support service feed?"}, Texts(new ServiceTypeElicitor().getQuestions(vi, 1)));
        }

        [Fact]
        public void AnswersAreRecordedAndNotAskedAgain() {
            VendorsManagerAdapter vi = Data.Load();
            ServiceTypeElicitor se = new ServiceTypeElicitor();
            XmlDocument d = se.getQuestions(vi, 50);
            Data.Answer(Data.Question(d, "Does straw"), 0, "NO");
            se.interpretAnswers(d, vi);
            Assert.Equal(YesNoMaybeSometimesUnknown.No, vi.supportsService("straw", "feed"));
            // tarp was left unanswered, so it keeps its Maybe.
            Assert.Equal(YesNoMaybeSometimesUnknown.Maybe, vi.supportsService("tarp", "feed"));
            Assert.Equal(new string[] {"Does tarp support service feed?"}, Texts(se.getQuestions(vi, 50)));
        }
    }
}
