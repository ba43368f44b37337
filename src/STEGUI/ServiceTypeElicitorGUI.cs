using System;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace STEGUI {
    /// <summary>
    /// Shows every question of a question document with a control for each of its answer
    /// elements; the button writes what was entered into those elements and closes the form.
    /// </summary>
    public class ServiceTypeElicitorGUI : Form {
        private FlowLayoutPanel questions = new FlowLayoutPanel();
        private Button done = new Button();
        // The text boxes and drop-down lists; each one's Tag is its answer element.
        private ArrayList inputs = new ArrayList();

        public ServiceTypeElicitorGUI() {
            Text = "Questions";
            ClientSize = new Size(720, 560);
            questions.Dock = DockStyle.Fill;
            questions.FlowDirection = FlowDirection.TopDown;
            questions.WrapContents = false;
            questions.AutoScroll = true;
            done.Text = "Done";
            done.Dock = DockStyle.Bottom;
            done.Click += new EventHandler(doneClicked);
            Controls.Add(questions);
            Controls.Add(done);
        }

        /// <summary>
        /// fixedItem answers show their text; nonleafService and leafService get a drop-down list
        /// of the values that the document's answerType of that id declares; the others get a text
        /// box captioned by the answer's label, or by its answer type where it has none.
        /// </summary>
        public void load(XmlDocument doc) {
            foreach (XmlElement q in doc.DocumentElement.GetElementsByTagName("q")) {
                Label question = newLabel(questionText(q));
                question.Font = new Font(question.Font, FontStyle.Bold);
                questions.Controls.Add(question);
                foreach (XmlElement a in q.GetElementsByTagName("a")) {
                    string type = a.GetAttribute("answerTypeRef");
                    if (type.Equals("fixedItem")) {
                        questions.Controls.Add(newLabel(a.InnerText));
                        continue;
                    }
                    string caption = a.GetAttribute("label");
                    Control input = new TextBox();
                    if (type.Equals("nonleafService") || type.Equals("leafService")) {
                        ComboBox list = new ComboBox();
                        list.DropDownStyle = ComboBoxStyle.DropDownList;
                        foreach (XmlElement e in doc.DocumentElement.SelectNodes("answerType[@id='" + type + "']/enumeration"))
                            list.Items.Add(e.GetAttribute("value"));
                        input = list;
                    }
                    input.Tag = a;
                    inputs.Add(input);
                    FlowLayoutPanel row = new FlowLayoutPanel();
                    row.AutoSize = true;
                    row.Controls.Add(newLabel(caption.Equals("") ? type : caption));
                    row.Controls.Add(input);
                    questions.Controls.Add(row);
                }
            }
        }

        private Label newLabel(string text) {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            label.UseMnemonic = false;
            label.MaximumSize = new Size(680, 0);
            return label;
        }

        /// <summary>
        /// The text of questionText and of its spans, with a space put in where a word would
        /// otherwise run into the piece before it.
        /// </summary>
        private static string questionText(XmlElement q) {
            StringBuilder text = new StringBuilder();
            foreach (XmlNode n in q["questionText"].ChildNodes) {
                if (n.NodeType != XmlNodeType.Text && n.NodeType != XmlNodeType.Element)
                    continue;
                string piece = n.InnerText;
                if (text.Length > 0 && piece.Length > 0 && char.IsLetterOrDigit(piece[0]) &&
                    !char.IsWhiteSpace(text[text.Length-1]) && text[text.Length-1] != '$')
                    text.Append(' ');
                text.Append(piece);
            }
            return text.ToString();
        }

        private void doneClicked(object sender, EventArgs e) {
            foreach (Control input in inputs)
                if (!input.Text.Equals(""))
                    ((XmlElement) input.Tag).InnerText = input.Text;
            Close();
        }
    }
}
