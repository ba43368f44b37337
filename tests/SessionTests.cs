/*
 * Exercises the collator of both elicitors, the question-file writer, the whole command-line
 * session and the ServiceTypeElicitorGUI form on the sample data. AnswerWhenShown acts as the
 * user: a WinForms timer waits for a form to open, fills in its first text box and clicks its
 * button, so that Main, which opens a form, can run to its end inside a test. Such a timer ticks
 * only while a message loop runs, so these tests need one message loop at a time.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using OrderElicitation.DataModelAdapter;
using SpaceTime.DataModel;
using STEGUI;
using Xunit;

namespace OrderElicitation.Tests {
    public class SessionTests {
        /// <summary>
        /// A depth-first walk of the control tree. A match's own children are searched too, so
        /// parents come before their children in the result.
        /// </summary>
        static ArrayList All(Control parent, Type type) {
            ArrayList found = new ArrayList();
            foreach (Control c in parent.Controls) {
                if (type.IsInstanceOfType(c))
                    found.Add(c);
                found.AddRange(All(c, type));
            }
            return found;
        }

        /// <summary>
        /// When a form opens, types the cost into its first text box, if it has one, and presses
        /// its button; the list gets the form.
        /// </summary>
        static ArrayList AnswerWhenShown(string cost) {
            ArrayList shown = new ArrayList();
            // A System.Windows.Forms.Timer ticks on the UI thread through the message loop, so it
            // fires once a form's loop is running. It stops itself at the first form it finds, so
            // only one form is answered per call.
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate {
                if (Application.OpenForms.Count == 0)
                    return;
                timer.Stop();
                Form form = Application.OpenForms[0];
                shown.Add(form);
                ArrayList boxes = All(form, typeof(TextBox));
                // When there is no text box the button is pressed anyway, so a form with nothing
                // to fill in still closes.
                if (boxes.Count > 0)
                    ((TextBox) boxes[0]).Text = cost;
                ((Button) All(form, typeof(Button))[0]).PerformClick();
            };
            timer.Start();
            return shown;
        }

        static ElicitationCollator Both() {
            return new ElicitationCollator(new OrderElicitor[] {new VendorElicitor(), new ServiceTypeElicitor()});
        }

        [Fact]
        public void CollatorMergesByScoreAndHandsAnswersToEach() {
            VendorsManagerAdapter vi = Data.Load();
            XmlDocument d = Both().getQuestions(vi, 50);
            XmlNodeList qs = d.GetElementsByTagName("q");
            // 14 questions: the vendor elicitor alone gives 12, as the next test shows, and the
            // service-type elicitor gives 2, which the merge places third and fourth.
            Assert.Equal(14, qs.Count);
            Assert.Contains("Does straw", qs[2].InnerText);
            Assert.Contains("Does tarp", qs[3].InnerText);
            Assert.Equal(3, Both().getQuestions(vi, 3).GetElementsByTagName("q").Count);
            // The check after interpretAnswers shows that qs[0] is the cost question for acme's
            // oats. One collator asks the questions, and a new one hands each answer to its
            // elicitor.
            Data.Answer((XmlElement) qs[0], 0, "420");
            Data.Answer((XmlElement) qs[2], 0, "NO");
            Both().interpretAnswers(d, vi);
            Assert.Equal("420", vi.getCost("acme", "oats"));
            Assert.Equal(YesNoMaybeSometimesUnknown.No, vi.supportsService("straw", "feed"));
        }

        [Fact]
        public void QuestionFileIsWrittenAsIndentedXml() {
            VendorsManagerAdapter vi = Data.Load();
            string file = Path.GetTempFileName();
            OrderElicitationUtils.writeQuestionFile(new VendorElicitor(), vi, file);
            XmlDocument d = new XmlDocument();
            d.Load(file);
            Assert.Equal(12, d.GetElementsByTagName("q").Count);
            // Each q element indented by two spaces is the sign of indented output that this check
            // looks for.
            Assert.Contains("\n  <q ", File.ReadAllText(file));
        }

        [Fact]
        public void SessionShowsTheQuestionsAndSavesTheAnswers() {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try {
                // With no arguments, Main prints a usage line and returns.
                VendorElicitor.Main(new string[0]);
                Assert.StartsWith("Usage", output.ToString());

                // With the service-type elicitor off, only vendor questions are asked, so the
                // answered file has no support question.
                string data = Data.Copy("serviceTypeElicitor=\"true\"", "serviceTypeElicitor=\"false\"");
                string questions = Path.GetTempFileName();
                // 420 goes into the first text box, a cost answer. Main saves it to the question
                // file and, through the vendors, to the data file.
                ArrayList shown = AnswerWhenShown("420");
                VendorElicitor.Main(new string[] {data, questions});
                Assert.IsType<ServiceTypeElicitorGUI>(Assert.Single(shown));
                Assert.Contains(questions, output.ToString());
                string answered = File.ReadAllText(questions);
                Assert.Contains("<a answerTypeRef=\"cost\">420</a>", answered);
                Assert.DoesNotContain("support service", answered);
                Assert.Equal("420", new VendorsManagerAdapter(new SpaceTimeDataAdapterImpl(data)).getCost("acme", "oats"));

                // with both elicitors off there is nothing to ask
                data = Data.Copy("serviceTypeElicitor=\"true\"", "serviceTypeElicitor=\"false\"", "vendorElicitor=\"true\"", "vendorElicitor=\"false\"");
                // With both elicitors off a form still opens, but it is not the question form, and
                // the file written has no q elements.
                shown = AnswerWhenShown("");
                VendorElicitor.Main(new string[] {data, questions});
                Assert.IsNotType<ServiceTypeElicitorGUI>(Assert.Single(shown));
                Assert.DoesNotContain("<q ", File.ReadAllText(questions));
            } finally {
                // Restores the console even when an assertion fails.
                Console.SetOut(console);
            }
        }

        [Fact]
        public void FormWritesTheEnteredAnswersIntoTheAnswerElements() {
            XmlDocument d = Both().getQuestions(Data.Load(), 50);
            ServiceTypeElicitorGUI form = new ServiceTypeElicitorGUI();
            form.load(d);
            form.Show();
            ArrayList boxes = All(form, typeof(TextBox));
            ArrayList lists = All(form, typeof(ComboBox));
            // Each answer that is not fixedItem gets exactly one text box or one list.
            Assert.Equal(d.SelectNodes("//a[@answerTypeRef!='fixedItem']").Count, boxes.Count + lists.Count);
            ComboBox list = (ComboBox) lists[0];
            // The first list holds the enumeration values of its answer type, in document order.
            Assert.Equal(new object[] {"YES", "NO", "UNKNOWN", "SOMETIMES"}, new ArrayList(list.Items).ToArray());
            bool readable = false;
            foreach (Label label in All(form, typeof(Label)))
                readable = readable || label.Text == "Find out if Barn & Co offers these item(s). Hay bale.";
            Assert.True(readable);

            ((TextBox) boxes[0]).Text = "420";
            list.SelectedItem = "NO";
            ((Button) All(form, typeof(Button))[0]).PerformClick();
            // Only inputs that are not empty are written, so the tarp answer stays empty and the
            // fixed Hay bale answer keeps its own text.
            Assert.Equal("420", Data.Question(d, "Oat sack").GetElementsByTagName("a")[0].InnerText);
            Assert.Equal("NO", Data.Question(d, "Does straw").GetElementsByTagName("a")[0].InnerText);
            Assert.Equal("", Data.Question(d, "Does tarp").GetElementsByTagName("a")[0].InnerText);
            Assert.Equal("Hay bale", Data.Question(d, "offers these item(s)", "Hay bale").GetElementsByTagName("a")[0].InnerText);
        }
    }
}
