/*
 * Checks that VendorElicitor builds an XML document of "q" questions from a vendor adapter, and
 * that interpretAnswers writes answers back to that adapter. Each test loads fresh data through
 * Data, answers chosen questions found by their text, then checks costs and vendor ids. Kinds
 * reduces a document to ordered labels so order and truncation compare as arrays.
 */
using System.Collections;
using System.Xml;
using OrderElicitation.DataModelAdapter;
using Xunit;

namespace OrderElicitation.Tests {
    public class VendorElicitorTests {
        /// <summary>
        /// The first phrase that matches decides the label, so these checks run in a fixed order.
        /// Text that matches none is kept whole, which shows any unexpected question in a failed
        /// assertion.
        /// </summary>
        static string[] Kinds(XmlDocument d) {
            ArrayList kinds = new ArrayList();
            foreach (XmlElement q in d.GetElementsByTagName("q")) {
                string t = q["questionText"].InnerText;
                if (t.StartsWith("Find out the cost of ordering")) kinds.Add("cost");
                else if (t.Contains("offers these item(s)")) kinds.Add("offers");
                else if (t.Contains("not already in the vendor optimizer's database")) kinds.Add("new");
                else if (t.Contains("not yet in the system")) kinds.Add("missing");
                else if (t.Contains("offers at least one of the products")) kinds.Add("availability");
                else if (t.StartsWith("Find out the price of")) kinds.Add("price");
                else kinds.Add(t);
            }
            // Passing typeof(string) makes ToArray build a string array, which the cast requires.
            return (string[]) kinds.ToArray(typeof(string));
        }

        [Fact]
        public void QuestionsOfEveryKindComeInLevelOrderAndAreCutToN() {
            VendorsManagerAdapter vi = Data.Load();
            XmlDocument d = new VendorElicitor().getQuestions(vi, 50);
            // With a limit of 50, all twelve questions appear: cost and offers pairs first, then
            // the new-vendor, missing-vendor, availability and price questions.
            Assert.Equal(new string[] {"cost", "offers", "cost", "offers", "offers", "new", "new", "missing",
                "availability", "availability", "price", "price"}, Kinds(d));
            // feed has the larger cost penalty, so its questions lead
            XmlNodeList qs = d.GetElementsByTagName("q");
            Assert.Contains("Oat sack", qs[0].InnerText);
            // Both scores come from the score attribute, and the first cost question must outscore
            // the second cost question at position 2.
            Assert.True(double.Parse(((XmlElement) qs[0]).GetAttribute("score")) > double.Parse(((XmlElement) qs[2]).GetAttribute("score")));
            // A limit of 4 must yield exactly the first four labels of the full list.
            Assert.Equal(new string[] {"cost", "offers", "cost", "offers"}, Kinds(new VendorElicitor().getQuestions(vi, 4)));
        }

        [Fact]
        public void TypedCostsAndNewVendorsAreRecorded() {
            VendorsManagerAdapter vi = Data.Load();
            VendorElicitor ve = new VendorElicitor();
            XmlDocument d = ve.getQuestions(vi, 50);
            Data.Answer(Data.Question(d, "Find out the cost of ordering", "Oat sack"), 0, "420");
            // the new-vendor question for feed, answered for its second item only
            XmlElement newVendor = Data.Question(d, "not already in the vendor", "Hay bale");
            Data.Answer(newVendor, 4, "Hayland");
            Data.Answer(newVendor, 5, "300");
            ve.interpretAnswers(d, vi);
            // The typed 420 becomes acme's oats cost. Naming Hayland adds that vendor, with 300
            // stored for oats and "indefinite" for the unanswered hay.
            Assert.Equal("420", vi.getCost("acme", "oats"));
            Assert.Equal("300", vi.getCost("Hayland", "oats"));
            Assert.Equal("indefinite", vi.getCost("Hayland", "hay"));
        }

        [Fact]
        public void AnswersLandOnTheirItemsAndKnownOrEmptyVendorNamesAddNone() {
            VendorsManagerAdapter vi = Data.Load();
            VendorElicitor ve = new VendorElicitor();
            XmlDocument d = ve.getQuestions(vi, 50);
            Data.Answer(Data.Question(d, "offers these item(s)", "Hay bale"), 1, "610");
            Data.Answer(Data.Question(d, "offers at least one of the products", "Barn & Co"), 3, "90");
            Data.Answer(Data.Question(d, "Find out the price of", "Barn & Co"), 1, "280");
            // With no item filter this picks the missing-vendor question, and "barn" names a
            // vendor that already exists.
            Data.Answer(Data.Question(d, "not yet in the system"), 0, "barn");
            ve.interpretAnswers(d, vi);
            Assert.Equal("610", vi.getCost("barn", "hay"));
            Assert.Equal("90", vi.getCost("barn", "straw"));
            Assert.Equal("280", vi.getCost("barn", "tarp"));
            // Tent was not answered, so 900 must pass through interpretAnswers unchanged.
            Assert.Equal("900", vi.getCost("barn", "tent"));
            // A fresh, unanswered document has empty vendor names, and those must add no vendor.
            ve.interpretAnswers(ve.getQuestions(vi, 50), vi);
            Assert.Equal(new string[] {"acme", "barn"}, vi.getVendorIds());
        }

        [Fact]
        public void ManyIndefiniteItemsAreAskedInEvenBatches() {
            // This field is static, so every instance sees it; the finally block restores 20 for
            // the other tests.
            VendorElicitor.maxItemListLength = 2;
            try {
                // shelter gets five items, all indefinite at the new vendor
                VendorsManagerAdapter vi = Data.Load("<service>feed</service>", "<service>feed</service><service>shelter</service>");
                vi.addVendor("Newco");
                XmlDocument d = new VendorElicitor().getQuestions(vi, 50);
                ArrayList offers = new ArrayList();
                ArrayList batches = new ArrayList();
                foreach (XmlElement q in d.GetElementsByTagName("q")) {
                    string t = q["questionText"].InnerText;
                    if (t.Contains("Newco") && t.Contains("offers these item(s)"))
                        offers.Add(q.GetElementsByTagName("a").Count);
                    if (t.Contains("Newco") && t.Contains("offers at least one of the products"))
                        batches.Add(q.GetElementsByTagName("a").Count);
                }
                Assert.Equal(new object[] {4}, offers.ToArray());
                // The answer counts 4, 4 and 2 are twice the batches of 2, 2 and 1 that five items
                // form at two per list.
                Assert.Equal(new object[] {4, 4, 2}, batches.ToArray());
            } finally {
                VendorElicitor.maxItemListLength = 20;
            }
        }
    }
}
