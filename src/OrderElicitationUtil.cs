/*
 * Drives vendor and service-type elicitation. runVendorElicitor picks elicitors from optional
 * data-file parameters, asks them for questions about the vendors manager, shows the questions in
 * a form, saves them to a file and feeds the answers back into the model. Questions travel as a
 * "qanda" XML document built by OrderElicitationUtils. Each "q" element holds a questionText with
 * classed spans and an "a" answer that points to one of the answer types declared at the top.
 * ElicitationCollator merges several elicitors' question lists by repeatedly taking the
 * highest-scored next question. ServiceTypeElicitor asks whether item types support services,
 * scores each question by a cost-function difference, and writes the answers back through
 * ItemTypeInfo.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Reflection;

// stuff for GUI integration
using SpaceTime.DataModel;
using SpaceTime.DataModel.VendorOrders;
using STEGUI;
using System.Windows.Forms;

namespace OrderElicitation {
    public class OrderElicitationUtils {
        
        public static void runVendorElicitor (SpaceTimeDataAdapterImpl dAdapt, string outputFile) {
            // Defaults are both elicitors on and 50 questions; each is kept unless the Parameters
            // type has the matching property.
            bool doVendorElicitor = true;
            bool doServiceElicitor = true;
            int numberQuestions = 50;
            
            Parameters parms = dAdapt.GetParameters();
            Type parmsType = typeof(Parameters);

            // These are reflection hacks to maintain Backwards compatiblity.
            // The intent is to use the parameters if they have these values,
            // else don't sweat it.  It's ugly, but it works
            PropertyInfo venProp = parmsType.GetProperty("vendorElicitor",typeof(bool)) ;
            // GetProperty matches both the name and the property type, so a property with that
            // name but another type also leaves the default in place.
            if (venProp != null) 
                doVendorElicitor = (bool)venProp.GetValue(parms,null);
            
            PropertyInfo serviceProp = parmsType.GetProperty("serviceTypeElicitor",typeof(bool)) ;
            if (serviceProp != null)
                doServiceElicitor = (bool)serviceProp.GetValue(parms,null);
                
            PropertyInfo numQuesProp = parmsType.GetProperty("numVendorQuestions",typeof(int)) ;
            if (numQuesProp != null)
                numberQuestions = (int)numQuesProp.GetValue(parms,null);

            PropertyInfo maxListProp = parmsType.GetProperty("maxList",typeof(int)) ;
            if (maxListProp != null)
                VendorElicitor.maxItemListLength = (int)maxListProp.GetValue(parms,null);


            
            // The collator is built at each call with the elicitors that this data file's
            // parameters switch on.
            ArrayList elicitors = new ArrayList();
            // The vendor elicitor is added first, so it wins score ties in the collator. With both
            // switched off, the collator has nothing to ask and the message box is shown.
            if (doVendorElicitor)
                elicitors.Add(new VendorElicitor());
            if (doServiceElicitor)
                elicitors.Add(new ServiceTypeElicitor());
            OrderElicitor coll = new ElicitationCollator((OrderElicitor[]) elicitors.ToArray(typeof(OrderElicitor)));

            // The same adapter is used to generate the questions and to interpret the answers.
            VendorsInfo vi = new DataModelAdapter.VendorsManagerAdapter(dAdapt);
            XmlDocument qDoc = coll.getQuestions(vi,numberQuestions);

            if (qDoc.DocumentElement.GetElementsByTagName("q").Count > 0) { // Don't call the GUI if there are no questions.
                ServiceTypeElicitorGUI gui = new ServiceTypeElicitorGUI();
                // The file is written before the form loads the document, so it already exists
                // while the form is open.
                qDoc.Save(outputFile);
                gui.load(qDoc);
                // Blocks until the form is closed.
                Application.Run(gui);
            } else MessageBox.Show("No questions at this time");

            // Saved again after the form or the message box closes, so the file reflects the
            // document at that point. Answers are then read from the same in-memory document, and
            // the data adapter is notified last with the file path.
            qDoc.Save(outputFile);
            coll.interpretAnswers(qDoc,vi);

            dAdapt.NotifyVendorElicitorDone(outputFile);
        }

       
        public static void  writeQuestionFile (OrderElicitor oe, VendorsInfo vi, string filename) {
            // Asks a single elicitor for a fixed 50 questions and writes them as indented UTF-8
            // XML; no form is shown and no answers are read.
            XmlDocument qDoc = oe.getQuestions(vi,50);
            XmlTextWriter writer = new XmlTextWriter(filename,Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            qDoc.Save(writer);
            writer.Close();    
        }

        public static XmlDocument initialDocument() {
            // Builds the empty "qanda" skeleton with four answer types: nonleafService (YES, NO,
            // UNKNOWN, SOMETIMES), leafService (the same without SOMETIMES), freetext, and cost,
            // an integer with a minimum of 0. Questions are appended after these answerType
            // elements, and each "a" element names one of them by answerTypeRef.
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("qanda"));
            foreach (string label in new string[] {"nonleafService","leafService"}) {
                XmlElement at = doc.CreateElement("answerType");
                at.SetAttribute("id",label);
                at.SetAttribute("base","string");
                foreach (string enumVal in new string[] {"YES","NO","UNKNOWN"}) {
                    XmlElement enumeration = doc.CreateElement("enumeration");
                    enumeration.SetAttribute("value",enumVal);
                    at.AppendChild(enumeration);
                }
                if (label.Equals("nonleafService")) { 
                    // Only non-leaf services do we allow sometimes as an answer
                    foreach (string enumVal in new string[] {"SOMETIMES"}) {
                        XmlElement enumeration = doc.CreateElement("enumeration");
                        enumeration.SetAttribute("value",enumVal);
                        at.AppendChild(enumeration);
                    }

                }
                doc.DocumentElement.AppendChild(at);
            }

            XmlElement atVendor = doc.CreateElement("answerType");
            atVendor.SetAttribute("id","freetext");
            atVendor.SetAttribute("base","string");
            doc.DocumentElement.AppendChild(atVendor);

            XmlElement cost = doc.CreateElement("answerType");
            cost.SetAttribute("id","cost");
            cost.SetAttribute("base","integer");
            XmlElement mi= doc.CreateElement("minInclusive");
            mi.SetAttribute("value","0");
            cost.AppendChild(mi);
            doc.DocumentElement.AppendChild(cost);

            return doc;
        }

        public static XmlElement initialQuestionElement(XmlDocument doc){
            // Creates a "q" with an empty questionText child. The element belongs to doc but isn't
            // attached to it, so the caller must append it.
            XmlElement question = doc.CreateElement("q");
            XmlElement qtext = doc.CreateElement("questionText");
            question.AppendChild(qtext);

            return question;            
        }

        public static XmlElement getQuestionText(XmlElement q) {
            // Returns the first element child, skipping text and whitespace nodes. A q with no
            // element child makes n null, and the loop then throws NullReferenceException.
            XmlNode n = q.FirstChild;
            while (n.NodeType != XmlNodeType.Element) n = n.NextSibling;
            return (XmlElement) n;
        }

        public static XmlElement getFirstAnswer(XmlElement q) {
            // Returns the first element after the question text, which for questions built here is
            // the "a" element. The same throw applies when no element follows.
            XmlElement qText = getQuestionText(q);
            XmlNode n = qText.NextSibling;
            while (n.NodeType != XmlNodeType.Element) n = n.NextSibling;
            return (XmlElement) n;
        }

                                                  
        public static void appendVendorDisplay (VendorInfo vendor, XmlElement qText, XmlDocument doc) {
            // Id spans carry the id in a value attribute with no text, while label and name spans
            // carry text. As a result, a question's InnerText shows names and labels but not ids.
            qText.AppendChild(generateVendorIdSpan(vendor,doc));
            qText.AppendChild(generateVendorLabelSpan(vendor,doc));
        }
                
        public static void appendItemDisplay (ResourceItemInfo item, XmlElement qText, XmlDocument doc) {
            qText.AppendChild(generateItemIdSpan(item,doc));
            qText.AppendChild(generateItemNameSpan(item,doc));
        }

        public static void appendServiceDisplay(string serviceName, XmlElement qText, XmlDocument doc) {
            qText.AppendChild(createSpan(serviceName,ServiceTypeElicitor.SERVICE_CLASS,doc));
        }

        public static XmlElement generateItemIdSpan(ResourceItemInfo item, XmlDocument doc) {
            XmlElement result = doc.CreateElement("span");
            result.SetAttribute("class","item_id");
            result.SetAttribute("value",item.Id);
            return result;
        }

        public static XmlElement generateItemNameSpan(ResourceItemInfo item, XmlDocument doc) {
            XmlElement result = doc.CreateElement("span");
            result.SetAttribute("class","item_name");
            result.AppendChild(doc.CreateTextNode(item.Name));
            return result;
        }

        public static XmlElement generateVendorIdSpan(VendorInfo v, XmlDocument doc) {
            XmlElement result = doc.CreateElement("span");
            result.SetAttribute("class","vendor_id");
            result.SetAttribute("value",v.Id);
            return result;
        }
        
        public static XmlElement generateVendorLabelSpan(VendorInfo v, XmlDocument doc) {
            XmlElement result = doc.CreateElement("span");
            result.SetAttribute("class","vendor_label");
            result.AppendChild(doc.CreateTextNode(v.Label));
            return result;
        }

        public static XmlElement createSpan(string val, string label, XmlDocument doc) {
            // val becomes the text content and label the class attribute. Example:
            // createSpan("water", "service", doc) gives a span of class service reading water.
            XmlElement result = doc.CreateElement("span");
            result.SetAttribute("class",label);
            result.AppendChild(doc.CreateTextNode(val));
            return result;
        }
        
        public static void appendNewLine(XmlElement el) {
            // Appends a CRLF text node created by el's own document.
            el.AppendChild(el.OwnerDocument.CreateTextNode("\r\n"));
        }

        public static void appendBullet(XmlElement el) {
            el.AppendChild(el.OwnerDocument.CreateTextNode("-- "));    
        }


    }

    /// <summary>
    /// Each elicitor receives every question and must pick out its own, as ServiceTypeElicitor does
    /// by answerTypeRef.
    /// </summary>
    public class ElicitationCollator : OrderElicitor {
        private OrderElicitor[] elicitors;

        public ElicitationCollator(OrderElicitor[] elicitors) {
            this.elicitors  = elicitors;
        }

        public void interpretAnswers(XmlDocument d, VendorsInfo vi) {
            foreach (OrderElicitor oe in elicitors)
                oe.interpretAnswers(d,vi);
        }

        /// <summary>
        /// Each elicitor is asked for the full questionCount, and the merge below then caps the
        /// total at questionCount.
        /// </summary>
        public XmlDocument getQuestions(VendorsInfo vi, int questionCount) {
            Hashtable qdocs = new Hashtable();

            foreach (OrderElicitor oe in elicitors) {
                XmlDocument e = oe.getQuestions(vi,questionCount);
                qdocs[oe] = e;
            }

            XmlDocument result = OrderElicitationUtils.initialDocument();

            // Set up a ready queue of all elicitors with questions.
            // Also keep a table of the number of questions each elicitor provides
            ArrayList readyList = new ArrayList();
            Hashtable nodeLists = new Hashtable(); // the list of nodes
            // Holds the number of unused questions per elicitor. The next question sits at index
            // Count minus that number, so each list is walked in document order. Example: 3
            // questions with 3 remaining gives index 0; with 1 remaining it gives index 2.
            Hashtable nodesToProcess = new Hashtable(); // index into the nodelist

            int totalQuestions = 0;
            foreach (OrderElicitor oe in elicitors) {
                XmlDocument e = (XmlDocument)qdocs[oe];

                XmlNodeList l = e.DocumentElement.GetElementsByTagName("q");
                // Elicitors with no questions never enter readyList.
                if (l.Count > 0) {
                    readyList.Add(oe);
                    nodeLists[oe] = l;
                    nodesToProcess[oe] = l.Count;
                    totalQuestions += l.Count;
                }
            }



            // Yay greedy algorithm.
            // Repeatedly ask the remaining elicitors for what their next best question is, conduct
            // a max, and add that to the document.  Continue until all the desired number of
            // questions are produced or the elicitors' questions are exhausted.
            while (totalQuestions > 0 && questionCount > 0) {
                double bestDbl = double.NegativeInfinity;
                OrderElicitor best = null;
                // Only the next question of each list is compared. The merged order is therefore
                // descending only when every elicitor returns its questions sorted by descending
                // score, as ServiceTypeElicitor does. The strict > keeps the earlier elicitor on a
                // tie. Example: A scores 5 then 2, B scores 4, and questionCount 2 gives A's 5 and
                // then B's 4.
                foreach (OrderElicitor oe in readyList) {
                    XmlNodeList nl = (XmlNodeList)nodeLists[oe];
                    XmlElement q = (XmlElement)nl.Item( (nl.Count - ((int)nodesToProcess[oe])));
                    // Every question must carry a numeric score attribute; a missing or
                    // non-numeric one makes double.Parse throw FormatException.
                    double qd = double.Parse(q.GetAttribute("score"));
                    if (qd > bestDbl) {
                        bestDbl = qd;
                        best = oe;
                    }

                }

                XmlNodeList nl2 = ((XmlNodeList)nodeLists[best]);
                XmlElement question = (XmlElement)(nl2.Item(nl2.Count - ((int)nodesToProcess[best])));
                
                // ImportNode with deep set to true copies the question into the result, leaving
                // the elicitor's own document unchanged.
                result.DocumentElement.AppendChild(result.ImportNode(question,true));
                    
                nodesToProcess[best] = (int)nodesToProcess[best] - 1;
                // If this oe has no more questions, remove it.
                if ((int)nodesToProcess[best] == 0) {
                    // Dropping it from readyList keeps later rounds from indexing past the end of
                    // its list.
                    nodeLists.Remove(best);
                    readyList.Remove(best);
                } 
                
                totalQuestions--;
                questionCount--;
            }

            return result;
        }
    }

    public class ServiceTypeElicitor : OrderElicitor {
        /// <summary>
        /// These span class names are used both when building questions and when reading answers
        /// back, so the two must stay in step.
        /// </summary>
        public static string ITEM_TYPE_CLASS = "item_type";
        public static string SERVICE_CLASS = "service";
        private ArrayList serviceTypes = new ArrayList();
        
        /// <summary>
        /// Records each service answer (YES, NO, SOMETIMES or UNKNOWN) for the item type and
        /// service in its spans; a blank answer records nothing. Every "q" must contain an "a"
        /// element, or the cast of a null item throws.
        /// </summary>
        public void interpretAnswers(XmlDocument d, VendorsInfo vi) {
            // vi must also implement ItemTypeInfo, as VendorsManagerAdapter does, or the cast
            // throws InvalidCastException.
            ItemTypeInfo iti = (ItemTypeInfo)vi;

            XmlNodeList questions = d.DocumentElement.GetElementsByTagName("q");

            foreach (XmlElement q in questions) {
                XmlElement answer = (XmlElement)q.GetElementsByTagName("a").Item(0);
                if (answer.GetAttribute("answerTypeRef").Equals("nonleafService") ||
                    answer.GetAttribute("answerTypeRef").Equals("leafService")) {
                    // what is the corresponding service and item types?
                    XmlNodeList span = q.GetElementsByTagName("span");    
                    string itemType = "";
                    string service = "";

                    // If several spans share a class, the last one wins.
                    foreach (XmlElement el in span) {
                        if (el.GetAttribute("class").Equals(ITEM_TYPE_CLASS))
                            itemType = el.InnerText;
                        if (el.GetAttribute("class").Equals(SERVICE_CLASS))
                            service = el.InnerText;
                    }
                    string value = answer.InnerText.Trim();
                    // Enum.Parse ignores case here but throws ArgumentException for text that
                    // names no enum member.
                    if (!value.Equals(""))
                        iti.supportsService(itemType,service,(YesNoMaybeSometimesUnknown)Enum.Parse(typeof(YesNoMaybeSometimesUnknown),value,true));
                }
            }
        }

        // Algorithm: 
        // Generate a set of questions for each service type.
        // Score the sets
        // Conduct a round-robin, aggregating the final top N list.
        public XmlDocument getQuestions(VendorsInfo vi, int questionCount) {

            XmlDocument result = OrderElicitationUtils.initialDocument();

            ArrayList qList = new ArrayList();

            ItemTypeInfo iti = (ItemTypeInfo)vi;
            Hashtable ses = VendorsInfoUtils.getAllServices(vi);
            Hashtable rfs = VendorsInfoUtils.unifyServices(ses);

            string[] itemIds = vi.getResourceItemIds();
            
            Hashtable qCache = new Hashtable();
            Hashtable qScore = new Hashtable();

            ICollection services = rfs.Keys;
            foreach (string service in services) {
                ResourceFunctionInfo rf = (ResourceFunctionInfo)rfs[service];
                CertainPlfInfo plfCost = rf.CostPlf;
                CertainPlfInfo plfScore = rf.ScorePlf;


                // use the food units available from this service to
                // calculate the lowest total cost of a single unit 
                // of food that can be provided by this service
                double lowestSvcUnitCost = double.PositiveInfinity;
                // Math.Min returns NaN when given NaN, so a single item whose getLowestCost is NaN
                // makes this minimum NaN. The later lowestCost < lowestSvcUnitCost test is then
                // false for every item, and the service gets no questions. A service with no items
                // keeps positive infinity.
                foreach (string svcItem in vi.getItemsForService(service)) {
                    double lowestCost = vi.getLowestCost(svcItem);
                    lowestSvcUnitCost = Math.Min(lowestSvcUnitCost,lowestCost);
                }
                

                double maxEfficiency = double.NegativeInfinity;
                int maxFoodUnits = -1;
                // Scans whole-number x from 1 to the score PLF's last x, truncated, and keeps the
                // first x with the highest y. Example: a last x of 3.7 gives x = 1, 2, 3, and y
                // values 0.2, 0.5, 0.5 give maxFoodUnits 2. A last x below 1 leaves it at -1.
                int score_size = (int)plfScore.getX(plfScore.Size-1);
                for (int i= 1; i <= score_size; i++) {
                    double efficiency = plfScore.getYatX(i);
                    if (efficiency > maxEfficiency) {
                        maxEfficiency = efficiency;
                        maxFoodUnits = i;
                    }
                }

                // calculate the total cost this service would incur to provide maxFoodUnits
                double totalCost = maxFoodUnits*lowestSvcUnitCost;
                // The cost function's value at that total. Example: 2 units at a lowest unit cost
                // of 4 give totalCost 8, which is scored as CostFunction at x = 8.
                double scoreToBeat = vi.CostFunction.getYatX(totalCost);
                

                foreach (string itemId in itemIds)  {
                    YesNoMaybeSometimesUnknown couldProvideService = iti.supportsService(itemId,service);
                    // Only items whose support is still Maybe and whose cheapest price beats the
                    // service's cheapest current item are asked about.
                    if (couldProvideService.Equals(YesNoMaybeSometimesUnknown.Maybe)) {
                        double lowestCost = vi.getLowestCost(itemId);
                        if (lowestCost < lowestSvcUnitCost) {
                            // how deep can we go down the item type tree?
                            string smallestItemYouAreSure = itemId;
                            string parentType = iti.getParentType(itemId);
                            // Climbs while the parent isn't the root and still has Maybe support,
                            // so the question targets the most general undecided type. Example:
                            // item a with parent b and grandparent root asks about b when b is
                            // Maybe, and otherwise about a.
                            while (!parentType.Equals(iti.RootItemType) && 
                                iti.supportsService(parentType,service).Equals(YesNoMaybeSometimesUnknown.Maybe)) {
                                smallestItemYouAreSure = parentType;
                                parentType = iti.getParentType(smallestItemYouAreSure);
                            }
                            XmlElement nextQ = generateServiceQuestion(service,smallestItemYouAreSure,result);
                            // Questions are deduplicated by their text, which holds the item type
                            // and service names. The cached element is then reused, so qScore
                            // keeps one key per distinct question and the fresh duplicate is
                            // dropped.
                            if (!qCache.Contains(nextQ.InnerText)) {
                                qCache.Add(nextQ.InnerText,nextQ);
                                qScore[nextQ] = double.NegativeInfinity;
                            }
                            nextQ = (XmlElement)qCache[nextQ.InnerText];

                            double oldScore = (double)qScore[nextQ];
                            double itemTotalCost = maxFoodUnits*lowestCost;
                            double itemCostScore = vi.CostFunction.getYatX(itemTotalCost);
                            // Example: scoreToBeat 0.4 and an item cost score of 0.1 give 0.3.
                            // When several items map to one question, the largest delta is kept.
                            double delta = scoreToBeat - itemCostScore;



                            qScore[nextQ] = Math.Max(oldScore,delta);
                        }
                    }
                }
            }

            // bucket sort the questions by delta value
            SortedList buckets = new SortedList();
            // SortedList orders the buckets by ascending delta, and questions with equal delta
            // share one bucket.
            foreach (XmlElement q in qScore.Keys) {
                double delta = (double)qScore[q];
                ArrayList v = (ArrayList) buckets[delta];
                if (v == null) {
                    v = new ArrayList();
                    buckets[delta] = v;
                }
                v.Add(q);
            }

            // remove the lower bucket vals until
            int qCounter = 0;
            // Walks the buckets from the highest delta down until questionCount questions are
            // placed.
            for (int i = (buckets.Count -1); i >= 0 && qCounter < questionCount; i--) {
                double b = (double)buckets.GetKey(i);
                ArrayList qs = (ArrayList)buckets[b];
                
                // Trims a bucket from its end when it would exceed the limit. Example: limit 5, 3
                // already placed and a bucket of 4 drops 2 and adds 2. Order inside a bucket
                // follows the Hashtable enumeration of qScore, which has no defined order.
                while (qCounter+qs.Count > questionCount) // remove extra questions
                    qs.RemoveAt(pruneIndex(qs.Count));

                foreach (XmlElement q in qs) {
                    // ElicitationCollator parses this score attribute. The questions were created
                    // by result, so they are appended directly without ImportNode.
                    q.SetAttribute("score",b.ToString());
                    result.DocumentElement.AppendChild(q);
                    qCounter++;
                }
            }

            return result;
        }

        private XmlElement generateServiceQuestion(string serviceName, string itemTypeName, XmlDocument doc) {
            // Builds "Does <item type> support service <service>?" with both names in classed
            // spans that interpretAnswers reads back. The answer always refers to nonleafService,
            // so SOMETIMES is always among the allowed answers.
            XmlElement result = OrderElicitationUtils.initialQuestionElement(doc);
            XmlElement text = OrderElicitationUtils.getQuestionText(result);
            text.AppendChild(doc.CreateTextNode("Does "));
            text.AppendChild(OrderElicitationUtils.createSpan(itemTypeName,ITEM_TYPE_CLASS,doc));
            text.AppendChild(doc.CreateTextNode(" support service "));
            OrderElicitationUtils.appendServiceDisplay(serviceName,text,doc);
            text.AppendChild(doc.CreateTextNode("?"));

            XmlElement ans = doc.CreateElement("a");
            ans.SetAttribute("answerTypeRef","nonleafService");
            ans.SetAttribute("label","");
            result.AppendChild(ans);
            return result;
        }

        private int pruneIndex(int i) {
            // Returns the last index, so pruning removes questions from the end of a bucket.
            return i-1;
        }
    }
}
