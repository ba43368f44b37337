/*
 * Builds and reads back an XML questionnaire about vendor prices and item availability.
 * getQuestions ranks the unified service functions by their largest cost penalty and adds
 * per-service questions. It then adds a missing-vendors question when the vendor list is
 * incomplete, and per-vendor batches. Each question goes through addQuestion, which files it into
 * numbered level sections, and the trailing questions are then dropped until questionCount remain.
 * interpretAnswers walks the answered document, tells question kinds apart by their item_id and
 * vendor_id spans and answer types, and writes vendors and costs into the VendorsInfo. Costs are
 * found by position, so the fixedItem/cost and fixedItem/freetext/cost sequences the generators
 * append must match what interpretAnswers expects.
 */
using System;
using System.Collections;
using System.Xml;

namespace OrderElicitation
{
	public class VendorElicitor: OrderElicitor
	{
		/// <summary>
		/// Upper bound on items per batched question; getBatchSize splits longer lists into
		/// near-equal batches no larger than this.
		/// </summary>
		public static int maxItemListLength = 20;
		/// <summary>
		/// generateIndefiniteQuestion only builds a question for fewer items than this.
		/// </summary>
		private int maxSentenceList = 4;

		/// <summary>
		/// Start time shared by tic and toc; it is static, so there is one timer for all instances.
		/// </summary>
		private static DateTime intervalStart;
		/// <summary>
		/// Reads each q element in document order and updates vi from its answers; within a
		/// question, answers are matched to items by position, not by any id on the answer.
		/// </summary>
		public void interpretAnswers(XmlDocument d, VendorsInfo vi) {
			XmlNodeList questionList = d.DocumentElement.GetElementsByTagName("q");
			foreach(XmlElement questionElement in questionList) {
				// Assumes every q has a questionText element and at least one a element; item and
				// vendor ids come only from spans inside the question text.
				XmlElement questionTextElement = (XmlElement)questionElement.GetElementsByTagName("questionText").Item(0);
				XmlNodeList qL = questionTextElement.GetElementsByTagName("span");
				XmlNodeList aL = questionElement.GetElementsByTagName("a");
				XmlElement firstAnswerElement = (XmlElement) aL.Item(0);
				// Questions whose first answer is nonleafService are skipped with no change to vi.
				if(firstAnswerElement.GetAttribute("answerTypeRef").Equals("nonleafService")) {
				} else {
					ArrayList itemIds = new ArrayList();
					string vendorId = "";
					// Item ids are collected in text order, which is the order the answer groups
					// follow; if several vendor_id spans occur, the last one wins.
					foreach(XmlElement item in qL) {
						if(item.GetAttribute("class").Equals("item_id"))
							itemIds.Add(item.GetAttribute("value"));
						if(item.GetAttribute("class").Equals("vendor_id"))
							vendorId = item.GetAttribute("value");
					}
					// A question with no spans is the missing-vendors question, where each answer
					// element holds one vendor name; empty and known names are skipped.
					if(qL.Count == 0) { // This is a new vendors question
						foreach(XmlElement newVendorLine in aL) {
							string newVendorName = newVendorLine.InnerText.Trim();
							if(!newVendorName.Equals("") && vi.getVendor(newVendorName) == null)
								vi.addVendor(newVendorName);
						}
					}
					// Questions that have spans but no item ids leave vi unchanged.
					if(itemIds.Count > 0) {
						if(vendorId.Equals("")) { // This is a new-vendor, known-items question;
							int i = 0;
							string newVendorName = "";
							VendorInfo currentVendor = null;

							// Answers pair up with itemIds by order: i moves on at every cost
							// answer, recorded or left blank.
							foreach(XmlElement item in aL) {
								// fixedItem answers are ignored; the item comes from itemIds[i]
								// instead.
								if(item.GetAttribute("answerTypeRef").Equals("fixedItem")) {
								} else if(item.GetAttribute("answerTypeRef").Equals("freetext")) {
									// A freetext answer sets the vendor name for the cost answers
									// after it; an empty one clears it, so that item's cost is
									// skipped.
									newVendorName = item.InnerText.Trim();
								} else if(item.GetAttribute("answerTypeRef").Equals("cost")) { 
									string costString = item.InnerText.Trim();
									// A cost is stored only when both the cost text and the
									// current vendor name are non-empty; an unknown vendor name is
									// added to vi first.
									if(!(costString.Equals("") || newVendorName.Equals(""))) {
										currentVendor = vi.getVendor(newVendorName);
										if (currentVendor == null) {
											vi.addVendor(newVendorName);
											currentVendor = vi.getVendor(newVendorName);
										}
										// A NullReferenceException raised while adding is written
										// to standard error and the loop goes on with the next
										// answer.
										try {
											string itemId = (string)itemIds[i];
											ResourceItemInfo item2 = vi.getResourceItem(itemId);
											currentVendor.addItem(item2,costString);
										} catch (NullReferenceException e) {
											Console.Error.WriteLine(e);
										}
									}
									i++;

								}
							}

						} else { // This is a known-vendor, known-items question;
							if(itemIds.Count == 1) {
								// With one item the last answer element is its cost.
								string costString = aL.Item(aL.Count-1).InnerText.Trim();
								if(!costString.Equals(""))
									vi.setCost(vendorId,(string)itemIds[0],costString);
							} else { // path used in vendor addition question and vendor addition batches
								// Each item's cost sits at position 1+2*i, right after its
								// fixedItem answer: item 0 at 1, item 2 at 5. Blank costs make no
								// setCost call.
								for(int i = 0; i < itemIds.Count; i++) {
									string itemId = (string)itemIds[i];
									XmlElement ae = (XmlElement) aL[1+2*i];
									string costString = ae.InnerText.Trim();
									if(!costString.Equals(""))
										vi.setCost(vendorId,itemId,costString);
								}
							}	
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Returns a new document with at most questionCount q elements, ordered by level and then
		/// by insertion within each level.
		/// </summary>
		public XmlDocument getQuestions(VendorsInfo vi, int questionCount) {
			XmlDocument d = OrderElicitationUtils.initialDocument();
			ArrayList finalLevels = new ArrayList();

			// Groups resource functions by service name, then merges each group into one function,
			// so every service is ranked once.
			Hashtable allFunctions = VendorsInfoUtils.getAllServices(vi);
			Hashtable globalResourceFunctions = VendorsInfoUtils.unifyServices(allFunctions);

			SortedList pruningLevels = new SortedList();
			ICollection resourceFunctionIds = globalResourceFunctions.Keys;

			foreach(string resourceFunctionId in resourceFunctionIds) {
				ResourceFunctionInfo rfi = (ResourceFunctionInfo) globalResourceFunctions[resourceFunctionId];
				CertainPlfInfo costFn = rfi.CostPlf; 
				CertainPlfInfo scoreFn = rfi.ScorePlf;

				// Services lacking a score or cost PLF get no ranking and no service questions,
				// but they stay in globalResourceFunctions for the later capture check.
				if ((scoreFn == null)||(costFn==null))
					continue;
				double maxPenalty = Double.MinValue;
				// Samples the cost PLF at integer x from 0 up to, but not including, the last x of
				// the score PLF, keeping the largest penalty. If that last x is below 1, the loop
				// never runs and the key becomes Double.MaxValue, so the service comes last.
				int numIncrements = (int) scoreFn.getX(scoreFn.Size-1);
				for(int i = 0; i < numIncrements; i++) {
					double serviceCost = costFn.getYatX(i);
					double costPenalty = VendorsInfoUtils.getCostPenalty(vi,serviceCost);

					if (costPenalty > maxPenalty)
						maxPenalty = costPenalty;
				}
				// Keys are negated penalties, so the ascending SortedList yields the largest
				// penalty first; services with equal penalties share one list. Penalties 5 and 12
				// become keys -12 and -5, so the service with 12 is handled first.
				ArrayList levelList = (ArrayList) pruningLevels[(-maxPenalty)];
				if (levelList == null) {
					levelList = new ArrayList();
					pruningLevels[(-maxPenalty)] = levelList;
				}
				levelList.Add(resourceFunctionId);
			}

			foreach(double costPenalty in pruningLevels.Keys) {
				ArrayList resourceFunctionIdList = (ArrayList) pruningLevels[costPenalty];
				foreach(string resourceFunctionId in resourceFunctionIdList) {
					// Negating the key restores the penalty, which becomes the score attribute of
					// that service's questions.
					addServiceQuestions(resourceFunctionId,-costPenalty,vi,d,finalLevels);
				}			
			}

			{
				// Added with level -1, so it joins the highest level that exists at this point, or
				// level 0 if none does.
				if (!vi.hasCompleteVendorList()) {
					double missingVendorScore = 0.0;
					addQuestion(generateMissingVendorsQuestion(missingVendorScore,d),-1,d,finalLevels);
				}

				// Sorting makes the vendor and item order, and so the question order, independent
				// of the order vi returns them in.
				string[] itemIds = vi.getResourceItemIds();
				string[] vendorIds = vi.getVendorIds();
				Array.Sort(itemIds);
				Array.Sort(vendorIds);

				foreach(string vendorId in vendorIds) { 
					ArrayList indefiniteAvailabilityItems = new ArrayList();
					ArrayList indefinitePriceItems = new ArrayList();

					foreach(string itemId in itemIds) {
						// Costs are compared case-insensitively here, while addServiceQuestions
						// compares them exactly.
						if(vi.getCost(vendorId,itemId).ToLower().Equals("indefinite"))
							indefiniteAvailabilityItems.Add(vi.getResourceItem(itemId));
						// An unknown-price item is asked about only if at least one of its
						// services is a key of globalResourceFunctions.
						if(vi.getCost(vendorId,itemId).ToLower().Equals("unknown")) {
							ResourceItemInfo item = vi.getResourceItem(itemId);
							int count = item.ServicesCount;  
							bool isCaptureable = false;
							for (int i = 0; i < count; i++)
								if (globalResourceFunctions.ContainsKey(item.serviceAt(i))) {
									isCaptureable = true;
									break;
								}

							if (isCaptureable)
								indefinitePriceItems.Add(vi.getResourceItem(itemId));
						}
					}

					if(indefiniteAvailabilityItems.Count > 0) {
						double qs = 0;
						int i = 0;
						// Batches start at offsets 0, increment, 2*increment and so on, and the
						// generator stops at the list end, so the last batch may be shorter.
						// Availability batches go to level 3 and price batches to level 4, after
						// all service questions, so pruning removes price batches first.
						int increment = getBatchSize(indefiniteAvailabilityItems.Count);
						while(i < indefiniteAvailabilityItems.Count) {
							XmlElement indefiniteQuestion = generateUnknownAvailabilityQuestion(vi.getVendor(vendorId),indefiniteAvailabilityItems,qs,d,i,increment);
							addQuestion(indefiniteQuestion,3,d,finalLevels);
							i += increment;
						}
					}
					if(indefinitePriceItems.Count > 0) {
						double qs = 0;
						int i = 0;
						int increment = getBatchSize(indefinitePriceItems.Count);
						while(i < indefinitePriceItems.Count) {
							XmlElement unknownPriceQuestion = generateUnknownPriceQuestion(vi.getVendor(vendorId),indefinitePriceItems,qs,d,i,increment);
							addQuestion(unknownPriceQuestion,4,d,finalLevels);
							i += increment;
						}
					}
				}
			}

			XmlNodeList listQuestions = d.DocumentElement.GetElementsByTagName("q");
			// Removes the last q in document order until questionCount remain, so the highest
			// level goes first and, within it, the latest added question. A questionCount of 0 or
			// less removes every question.
			while(listQuestions.Count > questionCount) {
				// Progress goes to standard error whenever the count is one more than a multiple
				// of 100.
				if(listQuestions.Count%100 == 1) Console.Error.WriteLine("PRUNE: "+listQuestions.Count);
				d.DocumentElement.RemoveChild(listQuestions.Item(pruneIndex(listQuestions.Count)));
				listQuestions = d.DocumentElement.GetElementsByTagName("q");
			}
			return d;
		}

		private int getBatchSize(int itemCount) {
			// cutUpCount is the number of batches needed at maxItemListLength each, and increment
			// spreads the items evenly over them. With 45 items, cutUpCount = 1+44/20 = 3 and
			// increment = 1+44/3 = 15. With 21 items, 2 batches of increment 11 give 11 and 10.
			int cutUpCount = 1+(itemCount-1)/maxItemListLength;
			int increment = 1+(itemCount-1)/cutUpCount;
			return increment;
		}

		/// <summary>
		/// Always the last position, so pruning drops questions from the end of the document.
		/// </summary>
		private int pruneIndex(int i) {
			return i-1;
		}

		/// <summary>
		/// Adds questions for one service, all scored with serviceScore, and only when the
		/// service's cost at x=1 is positive.
		/// </summary>
		private void addServiceQuestions(string serviceName, double serviceScore, VendorsInfo vi, XmlDocument doc, ArrayList levels) {
			double serviceCost = VendorsInfoUtils.getServiceCost(vi,serviceName);
			// Becomes 1 once this service adds any question, which moves its new-vendor batches
			// from level 0 to level 1.
			int previousQuestionAdded = 0;

			if (serviceCost > 0) {
				string[] itemIds = vi.getItemsForService(serviceName);
				string[] vendorIds = vi.getVendorIds();
				Array.Sort(itemIds);
				Array.Sort(vendorIds);
				foreach(string itemId in itemIds) {
					ResourceItemInfo item = vi.getResourceItem(itemId);
					foreach(string vendorId in vendorIds) {
						VendorInfo v = vi.getVendor(vendorId);
						// Exact match on unknown; one cost question is added per item and vendor
						// pair, in sorted item-then-vendor order.
						if(vi.getCost(vendorId,itemId).Equals("unknown")) {
							addQuestion(generateUnknownQuestion(item,v,serviceScore, doc),0,doc,levels);
							previousQuestionAdded = 1;
						}
					}
				}
				// for each vendor we have a list of items that we might have questions about
				foreach(string vendorId in vendorIds) {
					ArrayList indefiniteItems = new ArrayList();
					VendorInfo v = vi.getVendor(vendorId);
					foreach(string itemId in itemIds) {
						ResourceItemInfo item = vi.getResourceItem(itemId);
						if(vi.getCost(vendorId,itemId).Equals("indefinite"))
							indefiniteItems.Add(item);
					}
					if(indefiniteItems.Count > 0) {
						// No question is made for maxSentenceList items or more; the availability
						// batches ask about them.
						XmlElement indefiniteQuestion = generateIndefiniteQuestion(indefiniteItems,v,serviceScore, doc);
						if(indefiniteQuestion != null) {
							addQuestion(indefiniteQuestion,0,doc,levels);
							previousQuestionAdded = 1;
						}
					}
				}
				// New-vendor batches cover all items of the service in getBatchSize chunks; each
				// batch gets the full item list plus an offset and a length.
				if(!vi.hasCompleteVendorList()) {
					if (itemIds.Length > 0) {
						int i = 0;
						int increment = getBatchSize(itemIds.Length);
	
						while (i < itemIds.Length)
						{
							XmlElement newVendorQuestion = generateNewVendorQuestion(itemIds, serviceCost, serviceScore, vi, doc,i,increment);
							addQuestion(newVendorQuestion, previousQuestionAdded, doc, levels);
							i += increment;
						}
					}
				}
			}
		}

		private static void tic() {
			intervalStart = DateTime.Now;
		}
		/// <summary>
		/// Returns the time since the last tic or toc as a TimeSpan string and restarts the
		/// interval, so successive calls measure consecutive spans.
		/// </summary>
		private static string toc() {
			DateTime now = DateTime.Now;
			string interval = (now-intervalStart).ToString();
			intervalStart = now;
			return interval;
		}
	
		/// <summary>
		/// Builds a question with a single cost answer; when read back with one item id and a
		/// vendor id, interpretAnswers takes the cost from the last answer, which here is the only
		/// one.
		/// </summary>
		private XmlElement generateUnknownQuestion(ResourceItemInfo item, VendorInfo vendor, double score, XmlDocument doc) {
			XmlElement q = OrderElicitationUtils.initialQuestionElement(doc);
			XmlElement t = OrderElicitationUtils.getQuestionText(q);
			
			t.AppendChild(doc.CreateTextNode("Find out the cost of ordering "));
			OrderElicitationUtils.appendItemDisplay(item,t,doc);
			t.AppendChild(doc.CreateTextNode(" from "));
			OrderElicitationUtils.appendVendorDisplay(vendor,t,doc);
			t.AppendChild(doc.CreateTextNode("."));
			
			XmlElement a = doc.CreateElement("a");
			a.SetAttribute("answerTypeRef","cost");
			q.AppendChild(a);
			q.SetAttribute("score",score.ToString());
			return q;
		}

		/// <summary>
		/// Lists each item followed by its fixedItem/cost answer pair, so the answers line up with
		/// the 1+2*i positions interpretAnswers reads.
		/// </summary>
		private XmlElement generateIndefiniteQuestion(ArrayList indefiniteItems, VendorInfo vendor, double score, XmlDocument doc) {
			XmlElement q = OrderElicitationUtils.initialQuestionElement(doc);
			XmlElement t = OrderElicitationUtils.getQuestionText(q);

			if (indefiniteItems.Count < maxSentenceList) {
				t.AppendChild(doc.CreateTextNode("Find out if"));
				OrderElicitationUtils.appendVendorDisplay(vendor,t,doc);
				t.AppendChild(doc.CreateTextNode("offers these item(s)."));

				OrderElicitationUtils.appendItemDisplay((ResourceItemInfo)indefiniteItems[0],t,doc);
				appendItemCostAnswers((ResourceItemInfo)indefiniteItems[0],q,doc);
				
				for (int i = 1; i < indefiniteItems.Count; i++) {
					ResourceItemInfo item = (ResourceItemInfo)indefiniteItems[i];
					OrderElicitationUtils.appendItemDisplay(item,t,doc);
					appendItemCostAnswers(item,q,doc);
				}
				t.AppendChild(doc.CreateTextNode("."));
				q.SetAttribute("score",score.ToString());
				return q;
			} else
				return null;
		}
		
		/// <summary>
		/// No span is added to the text, which is the case interpretAnswers reads as new vendor
		/// names, one per a element.
		/// </summary>
		private XmlElement generateMissingVendorsQuestion(double score, XmlDocument d) {
			XmlElement q = OrderElicitationUtils.initialQuestionElement(d);
			XmlElement t = OrderElicitationUtils.getQuestionText(q);

			t.AppendChild(d.CreateTextNode("Find out whether any available vendors are not yet in the system; if you find such vendors, please enter their names."));
			XmlElement a = d.CreateElement("a");
			a.SetAttribute("answerTypeRef","freetext");
			a.SetAttribute("label","Vendor Name");
			q.AppendChild(a);
			q.SetAttribute("score",score.ToString());
			return q;
		}

		/// <summary>
		/// Shows items itemOffset up to itemOffset+itemLength-1 and stops at the list end; 45 items
		/// with offset 30 and length 15 give items 30 to 44.
		/// </summary>
		private XmlElement generateUnknownAvailabilityQuestion(VendorInfo vendor, ArrayList indefiniteItems, double score, XmlDocument doc, int itemOffset, int itemLength) {
			XmlElement q = OrderElicitationUtils.initialQuestionElement(doc);
			XmlElement t = OrderElicitationUtils.getQuestionText(q);

			t.AppendChild(doc.CreateTextNode("Find out whether"));
			OrderElicitationUtils.appendVendorDisplay(vendor,t,doc);
			t.AppendChild(doc.CreateTextNode("offers at least one of the products in the following list."));
			t.AppendChild(doc.CreateTextNode("If found, please enter the price."));

			for (int i = 0; (i < itemLength) && ((i+itemOffset)<indefiniteItems.Count); i++) {
				ResourceItemInfo item = (ResourceItemInfo)indefiniteItems[i+itemOffset];
				OrderElicitationUtils.appendItemDisplay(item,t,doc);
				appendItemCostAnswers(item,q,doc);
			}

			q.SetAttribute("score",score.ToString());
			return q;
		}

		/// <summary>
		/// Uses the same item window and answer pairs as the availability question, with each item
		/// on its own bulleted line.
		/// </summary>
		private XmlElement generateUnknownPriceQuestion(VendorInfo vendor, ArrayList items, double score, XmlDocument doc, int itemOffset, int itemLength) {
			XmlElement q = OrderElicitationUtils.initialQuestionElement(doc);
			XmlElement t = OrderElicitationUtils.getQuestionText(q);
			XmlElement a = doc.CreateElement("a");
			a.SetAttribute("label","Item Name");

			XmlElement at = doc.CreateElement("answerType");
			at.SetAttribute("base","string");

			t.AppendChild(doc.CreateTextNode("Find out the price of "));
			t.AppendChild(doc.CreateTextNode("at least one of the items below from "));
			OrderElicitationUtils.appendVendorDisplay(vendor,t,doc);
			t.AppendChild(doc.CreateTextNode(". "));
			t.AppendChild(doc.CreateTextNode("If found, please enter the price."));
			
			OrderElicitationUtils.appendNewLine(t);

			for (int i = 0; (i < itemLength) && ((i + itemOffset)<items.Count); i++) {
				ResourceItemInfo item = (ResourceItemInfo) items[i+itemOffset];
				OrderElicitationUtils.appendNewLine(t);
				OrderElicitationUtils.appendBullet(t);
				OrderElicitationUtils.appendItemDisplay(item,t,doc);
				appendItemCostAnswers(item,q,doc);
			}
			q.SetAttribute("score",score.ToString());
			return q;
		}

		/// <summary>
		/// The answer pair of one item: its name (fixedItem), then its cost.
		/// </summary>
		private void appendItemCostAnswers(ResourceItemInfo item, XmlElement q, XmlDocument doc) {
			XmlElement fi = doc.CreateElement("a");
			fi.SetAttribute("answerTypeRef","fixedItem");
			fi.SetAttribute("label","Item Name");
			fi.AppendChild(doc.CreateTextNode(item.Name));
			q.AppendChild(fi);
			// The cost answer must follow its fixedItem answer, because interpretAnswers reads the
			// cost at position 1+2*i.
			fi = doc.CreateElement("a");
			fi.SetAttribute("answerTypeRef","cost");
			q.AppendChild(fi);
		}
		
/// <summary>
/// Asks for an unlisted vendor that beats cost on a window of items, giving each item a fixedItem,
/// a freetext vendor name and a cost answer, the triple interpretAnswers walks when no vendor_id
/// span is present.
/// </summary>
private XmlElement generateNewVendorQuestion(string[] items, double cost, double score, VendorsInfo vi, XmlDocument doc, int itemOffset, int itemLength) {
			XmlElement q = OrderElicitationUtils.initialQuestionElement(doc);
			XmlElement t = OrderElicitationUtils.getQuestionText(q);

			t.AppendChild(doc.CreateTextNode("Find out whether any vendor, "));
			t.AppendChild(doc.CreateTextNode("who is not already in the vendor optimizer's database, "));
			t.AppendChild(doc.CreateTextNode("offers the following items "));
			t.AppendChild(doc.CreateTextNode("at a price below "));
			

			string deltaTypeString = "hour";
			int i;
			// Scans all items, not just this window, to pick the unit text. Items whose lowest
			// cost equals cost are skipped, and the last other item with CostType 0 or 1 decides
			// the text; otherwise it stays hour.
			for(i = 0; i < items.Length; i++) {
				ResourceItemInfo item = vi.getResourceItem(items[i]);
				double newCost = vi.getLowestCost(items[i]);
				if(newCost == cost)
					continue;
		       		if(item.CostType == 0) deltaTypeString = "unit per hour";
				else if(item.CostType == 1) deltaTypeString = "unit";
			}


			// cost is divided by 100 and shown after a dollar sign, and a single decimal digit is
			// padded: 250 gives 2.5 and then 2.50, while 300 gives 3 and is left as is.
			double costInDollars = cost/100;
			string dollarString = costInDollars.ToString();
			
			if (dollarString.IndexOf(".") != -1 && dollarString[dollarString.Length-2]=='.')
				dollarString += "0";
			
			t.AppendChild(OrderElicitationUtils.createSpan("$","dollarsign",doc));
			t.AppendChild(OrderElicitationUtils.createSpan(dollarString,"cost_dollars",doc));
			
			t.AppendChild(doc.CreateTextNode(" per "));
			t.AppendChild(OrderElicitationUtils.createSpan(deltaTypeString,"per",doc));
			t.AppendChild(doc.CreateTextNode(". "));

			t.AppendChild(doc.CreateTextNode("If such a vendor is found, "));
			t.AppendChild(doc.CreateTextNode("please enter the vendor's name "));
			t.AppendChild(doc.CreateTextNode("and their prices for the item(s)."));

			OrderElicitationUtils.appendNewLine(t);
			for(i = 0; ((i+itemOffset) < items.Length)&&(i < itemLength); i++) {
				ResourceItemInfo item = vi.getResourceItem(items[i+itemOffset]);
				OrderElicitationUtils.appendNewLine(t);
				OrderElicitationUtils.appendBullet(t);
				OrderElicitationUtils.appendItemDisplay(item,t,doc);

				// i is the position within this batch and io the position in the full item list,
				// so the second item of a batch at offset 15 gets i 1 and io 16.
				XmlNode pi = doc.CreateProcessingInstruction("i","" + i);
				t.AppendChild(pi);

				pi = doc.CreateProcessingInstruction("io","" + (i+itemOffset));
				t.AppendChild(pi);


				XmlElement fi = doc.CreateElement("a");
				fi.SetAttribute("answerTypeRef","fixedItem");
				fi.SetAttribute("label","Item Name");
				fi.AppendChild(doc.CreateTextNode(item.Name));
				q.AppendChild(fi);

				fi = doc.CreateElement("a");
				fi.SetAttribute("answerTypeRef","freetext");
				fi.SetAttribute("label","Vendor Name");
				q.AppendChild(fi);

				fi = doc.CreateElement("a");
				fi.SetAttribute("answerTypeRef","cost");
				q.AppendChild(fi);

			}
			q.SetAttribute("score",score.ToString());
			return q;
		}

		/// <summary>
		/// Keeps one level-marker processing instruction per level in levels and inserts each
		/// question just before its level's marker. The root then reads: level 0 questions, marker
		/// 0, level 1 questions, marker 1, and so on. A level of -1 means the highest existing
		/// level.
		/// </summary>
		private void addQuestion(XmlElement q, int level, XmlDocument doc, ArrayList levels) {
			XmlNode l;
			// The first call creates marker 0 at the end of the root.
			if(levels.Count == 0) {
				l = doc.CreateProcessingInstruction("level-marker","0");
				doc.DocumentElement.AppendChild(l);
				levels.Add(l);
			}
			if(level == -1)
				level = -1+levels.Count;
			XmlNode previous = (XmlNode) levels[levels.Count-1];
			// Missing markers are created in order after the current last one, so asking for level
			// 3 with only marker 0 adds markers 1, 2 and 3.
			while(levels.Count <= level) {
				int index = levels.Count;
				l = doc.CreateProcessingInstruction("level-marker",""+index);
				doc.DocumentElement.InsertAfter(l,previous);
				levels.Add(l);
				previous = l;
			}
			XmlNode tail = (XmlNode) levels[level];
			doc.DocumentElement.InsertBefore(q,tail);
			// Tags the question with the root's child count right after it is inserted.
			q.AppendChild(doc.CreateProcessingInstruction("N",""+doc.DocumentElement.ChildNodes.Count));
		}

		/// <summary>
		/// The arguments are the data file and the question file.
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			// Needs a data file and a question file; with fewer arguments it prints the usage and
			// returns.
			if(args.Length < 2) {
				Console.WriteLine("Usage: OrderElicitation <data file> <question file>");
				return;
			}
			OrderElicitationUtils.runVendorElicitor(new SpaceTime.DataModel.SpaceTimeDataAdapterImpl(args[0]),args[1]);
		}
	}
}
