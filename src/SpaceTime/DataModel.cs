/*
 * Reads an XML data file once, in the constructor, into objects held in memory: a Parameters, a
 * table of Nodes with money-valued properties, and a VendorsManagerImpl. The manager is filled in
 * this order: cost function and weight, then items, then vendors with their costs, then resource
 * functions. Callers reach the data through the SpaceTimeDataAdapter interface or through
 * GetParameters. The loaded XmlDocument is kept after loading. NotifyVendorElicitorDone rebuilds
 * its vendors element from the manager's vendors as they now stand and saves the document over the
 * same path, which leaves every other part of the file as it was read.
 */
using System;
using System.Collections;
using System.Xml;
using OrderElicitation;
using SpaceTime.DataModel.VendorOrders;

namespace SpaceTime.DataModel {
    /// <summary>
    /// Read access to the loaded data: the vendors manager, and nodes looked up by id.
    /// </summary>
    public interface SpaceTimeDataAdapter {
        VendorsManager GetVendorsManager();
        Node GetNodeById(string id);
    }

    /// <summary>
    /// A named money amount; Node keys its properties by this name.
    /// </summary>
    public class Property {
        private string name;
        private decimal moneyValue;

        public Property(string name, decimal moneyValue) {
            this.name = name;
            this.moneyValue = moneyValue;
        }

        public string Name {
            get { return name; }
        }

        public decimal MoneyValue {
            get { return moneyValue; }
        }
    }

    /// <summary>
    /// Properties are keyed by name, so adding one whose name is already present replaces the
    /// earlier one. GetProperty returns null for a name that was never added, because the Hashtable
    /// indexer gives null for an absent key.
    /// </summary>
    public class Node {
        private string id;
        private Hashtable properties = new Hashtable();

        public Node(string id) {
            this.id = id;
        }

        public string Id {
            get { return id; }
        }

        public void AddProperty(Property property) {
            properties[property.Name] = property;
        }

        public Property GetProperty(string name) {
            return (Property) properties[name];
        }
    }

    /// <summary>
    /// The run's settings; the property names are the ones runVendorElicitor looks up.
    /// </summary>
    public class Parameters {
        private bool doVendorElicitor;
        private bool doServiceTypeElicitor;
        private int numberOfVendorQuestions;
        private int maxListLength;

        public Parameters(bool doVendorElicitor, bool doServiceTypeElicitor, int numberOfVendorQuestions, int maxListLength) {
            this.doVendorElicitor = doVendorElicitor;
            this.doServiceTypeElicitor = doServiceTypeElicitor;
            this.numberOfVendorQuestions = numberOfVendorQuestions;
            this.maxListLength = maxListLength;
        }

        public bool vendorElicitor {
            get { return doVendorElicitor; }
        }

        public bool serviceTypeElicitor {
            get { return doServiceTypeElicitor; }
        }

        public int numVendorQuestions {
            get { return numberOfVendorQuestions; }
        }

        public int maxList {
            get { return maxListLength; }
        }
    }

    /// <summary>
    /// Piecewise linear function; the points and the interpolation are those of a
    /// TransientCertainPlf.
    /// </summary>
    public class CertainPlf {
        /// <summary>
        /// Every call is passed on to this TransientCertainPlf; this class only renames the
        /// methods.
        /// </summary>
        private TransientCertainPlf points = new TransientCertainPlf();

        public void AddPoint(double x, double y) {
            points.addPoint(x, y);
        }

        public double GetX(int ix) {
            return points.getX(ix);
        }

        public double GetY(int ix) {
            return points.getY(ix);
        }

        public double GetYatX(double x) {
            return points.getYatX(x);
        }

        public int Size() {
            return points.Size;
        }
    }

    /// <summary>
    /// Loads the parameters, nodes, cost function, items, vendors and resource functions from an
    /// XML data file, and writes the vendors back to it when the elicitation is done.
    /// </summary>
    public class SpaceTimeDataAdapterImpl : SpaceTimeDataAdapter {
        /// <summary>
        /// The constructor loads from this path, and NotifyVendorElicitorDone saves back to it.
        /// </summary>
        private string path;
        private XmlDocument doc = new XmlDocument();
        private Parameters parameters;
        private Hashtable nodes = new Hashtable();
        private VendorsManagerImpl vm;

        public SpaceTimeDataAdapterImpl(string path) {
            this.path = path;
            // Load throws if the file is missing or is not well-formed XML, and nothing here
            // catches it.
            doc.Load(path);
            XmlElement root = doc.DocumentElement;

            // p is null when there is no parameters element. Attribute then returns each default,
            // so the run gets true, true, 50 and 20.
            XmlElement p = root["parameters"];
            parameters = new Parameters(XmlConvert.ToBoolean(Attribute(p, "vendorElicitor", "true")),
                XmlConvert.ToBoolean(Attribute(p, "serviceTypeElicitor", "true")),
                XmlConvert.ToInt32(Attribute(p, "numVendorQuestions", "50")),
                XmlConvert.ToInt32(Attribute(p, "maxList", "20")));

            // A later node with the same id replaces the earlier one in the table. Each property
            // needs a money attribute in XML decimal form, or ToDecimal throws.
            foreach (XmlElement n in root.SelectNodes("node")) {
                Node node = new Node(n.GetAttribute("id"));
                foreach (XmlElement prop in n.SelectNodes("property"))
                    node.AddProperty(new Property(prop.GetAttribute("name"), XmlConvert.ToDecimal(prop.GetAttribute("money"))));
                nodes[node.Id] = node;
            }

            // costFunction's weight is read with no null check, so the file needs that element;
            // the vendors' complete flag falls back to false when it is missing.
            XmlElement costFunction = root["costFunction"];
            XmlElement vendors = root["vendors"];
            vm = new VendorsManagerImpl(ReadPlf(costFunction), XmlConvert.ToDouble(costFunction.GetAttribute("weight")),
                XmlConvert.ToBoolean(Attribute(vendors, "complete", "false")));

            // Each service name is trimmed so that whitespace around it in the file does not
            // defeat the exact Equals match in GetItemsForService. lowestCost stays null when the
            // attribute is absent.
            foreach (XmlElement item in root.SelectNodes("items/item")) {
                XmlNodeList services = item.SelectNodes("service");
                string[] serviceNames = new string[services.Count];
                for (int i = 0; i < services.Count; i++)
                    serviceNames[i] = services[i].InnerText.Trim();
                vm.AddResourceItem(new ResourceItem(item.GetAttribute("id"), item.GetAttribute("name"),
                    XmlConvert.ToInt32(item.GetAttribute("costType")), serviceNames, Attribute(item, "lowestCost", null)));
            }

            // The two arrays are filled by position, so itemIds[i] and itemCosts[i] come from the
            // same cost element, as AddVendor expects. Costs stay as trimmed strings, so words
            // such as unknown pass through unchanged.
            foreach (XmlElement vendor in vendors.SelectNodes("vendor")) {
                XmlNodeList costs = vendor.SelectNodes("cost");
                string[] itemIds = new string[costs.Count];
                string[] itemCosts = new string[costs.Count];
                for (int i = 0; i < costs.Count; i++) {
                    itemIds[i] = ((XmlElement) costs[i]).GetAttribute("item");
                    itemCosts[i] = costs[i].InnerText.Trim();
                }
                vm.AddVendor(vendor.GetAttribute("id"), vendor.GetAttribute("label"), itemIds, itemCosts);
            }

            // ReadPlf gives null when a score or cost child is missing; that is how a
            // ResourceFunction ends up with a null CostPlf.
            foreach (XmlElement fn in root.SelectNodes("resourceFunction"))
                vm.AddResourceFunction(new ResourceFunction(fn.GetAttribute("eventId"), fn.GetAttribute("service"),
                    ReadPlf(fn["score"]), ReadPlf(fn["cost"])));
        }

        /// <summary>
        /// Falls back to absent, which may be null, only when the element itself or the attribute
        /// is missing; an attribute that is present is returned as written.
        /// </summary>
        private static string Attribute(XmlElement e, string name, string absent) {
            if (e == null || !e.HasAttribute(name))
                return absent;
            return e.GetAttribute(name);
        }

        /// <summary>
        /// A missing element gives null rather than an empty function. An element with no point
        /// children gives a function of size 0.
        /// </summary>
        private static CertainPlf ReadPlf(XmlElement e) {
            if (e == null)
                return null;
            CertainPlf plf = new CertainPlf();
            foreach (XmlElement point in e.SelectNodes("point"))
                plf.AddPoint(XmlConvert.ToDouble(point.GetAttribute("x")), XmlConvert.ToDouble(point.GetAttribute("y")));
            return plf;
        }

        public VendorsManager GetVendorsManager() {
            return vm;
        }

        public Node GetNodeById(string id) {
            // null for an unknown id.
            return (Node) nodes[id];
        }

        public Parameters GetParameters() {
            return parameters;
        }

        /// <summary>
        /// Writes the vendors and their costs as they now stand back to the data file.
        /// </summary>
        public void NotifyVendorElicitorDone(string outputFile) {
            // Setting InnerXml removes the children but keeps the element's own attributes, such
            // as complete. Rebuilding from GetAllVendorIds writes vendors that were added or
            // changed in the manager after loading.
            XmlElement vendors = doc.DocumentElement["vendors"];
            vendors.InnerXml = "";
            foreach (string id in vm.GetAllVendorIds()) {
                // The cast holds for vendors stored through AddVendor, which creates VendorImpl
                // objects.
                VendorImpl vendor = (VendorImpl) vm.GetVendor(id);
                XmlElement v = doc.CreateElement("vendor");
                v.SetAttribute("id", vendor.Id);
                v.SetAttribute("label", vendor.Label);
                // Costs is a SortedList, so the cost elements are written in item id order,
                // whatever their order in the file.
                foreach (DictionaryEntry cost in vendor.Costs) {
                    XmlElement c = doc.CreateElement("cost");
                    c.SetAttribute("item", (string) cost.Key);
                    c.InnerText = (string) cost.Value;
                    v.AppendChild(c);
                }
                vendors.AppendChild(v);
            }
            // Saves to the path the data was loaded from; outputFile appears only in the message.
            doc.Save(path);
            Console.WriteLine("Answered questions saved in " + outputFile);
        }
    }
}
