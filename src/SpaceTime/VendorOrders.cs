/*
 * Models resource items, vendors with their per-item costs, and resource functions, all held in
 * memory by VendorsManagerImpl behind the VendorsManager interface. Costs are strings throughout,
 * so numbers and the words for unknown states travel the same way. GetCost turns a vendor or item
 * with no entry into "indefinite". Items and vendors are kept in SortedLists keyed by id, so the
 * id arrays come back in id order, and an id added a second time replaces the earlier object.
 * Resource functions are kept in the order they are added and are read back by index.
 */
using System.Collections;

namespace SpaceTime.DataModel.VendorOrders {
    /// <summary>
    /// Read-only view of a vendor; VendorImpl adds the costs.
    /// </summary>
    public interface Vendor {
        string Id {
            get;
        }

        string Label {
            get;
        }
    }

    /// <summary>
    /// A vendor and its cost for each item: a number of cents, "unknown" (sold, price not known)
    /// or "indefinite" (not known whether sold).
    /// </summary>
    public class VendorImpl : Vendor {
        private string id;
        private string label;
        private SortedList costs = new SortedList();

        public VendorImpl(string id, string label) {
            this.id = id;
            this.label = label;
        }

        public string Id {
            get { return id; }
        }

        public string Label {
            get { return label; }
        }

        /// <summary>
        /// Item id to cost string, sorted by item id.
        /// </summary>
        public SortedList Costs {
            get { return costs; }
        }

        /// <summary>
        /// Both AddItem and SetItemCost go through the indexer, so adding an item twice keeps the
        /// last cost instead of throwing as SortedList.Add would.
        /// </summary>
        public void AddItem(string itemId, string cost) {
            SetItemCost(itemId, cost);
        }

        public void SetItemCost(string itemId, string cost) {
            costs[itemId] = cost;
        }
    }

    /// <summary>
    /// An item and the service names it is listed under; the services array is kept as passed.
    /// </summary>
    public class ResourceItem {
        private string id;
        private string name;
        private int costType;
        private string[] services;
        private string lowestCost;

        /// <summary>
        /// costType is 0 for a cost per unit per hour, 1 for a cost per unit; lowestCost is the
        /// stored lowest cost, or null where there is none.
        /// </summary>
        public ResourceItem(string id, string name, int costType, string[] services, string lowestCost) {
            this.id = id;
            this.name = name;
            this.costType = costType;
            this.services = services;
            this.lowestCost = lowestCost;
        }

        public string Id {
            get { return id; }
        }

        public string Name {
            get { return name; }
        }

        public int CostType {
            get { return costType; }
        }

        public string LowestCost {
            get { return lowestCost; }
        }

        /// <summary>
        /// ServicesCount and ServiceAt give indexed access to the services; ServiceAt throws for an
        /// index outside 0 to ServicesCount - 1.
        /// </summary>
        public int ServicesCount() {
            return services.Length;
        }

        public string ServiceAt(int i) {
            return services[i];
        }
    }

    /// <summary>
    /// A score curve and a cost curve tied to one service and one event id. Several functions may
    /// name the same service.
    /// </summary>
    public class ResourceFunction {
        private string eventId;
        private string service;
        private CertainPlf scorePlf;
        private CertainPlf costPlf;

        /// <summary>
        /// costPlf is null where the data gives no cost curve.
        /// </summary>
        public ResourceFunction(string eventId, string service, CertainPlf scorePlf, CertainPlf costPlf) {
            this.eventId = eventId;
            this.service = service;
            this.scorePlf = scorePlf;
            this.costPlf = costPlf;
        }

        public string EventId {
            get { return eventId; }
        }

        public string Service {
            get { return service; }
        }

        public CertainPlf ScorePlf {
            get { return scorePlf; }
        }

        public CertainPlf CostPlf {
            get { return costPlf; }
        }
    }

    /// <summary>
    /// Read access to the cost function, resource functions, items and vendors, with costs as
    /// strings.
    /// </summary>
    public interface VendorsManager {
        CertainPlf GetCostFunction();
        double GetCostFunctionWeight();
        int ResourceFunctionCount();
        ResourceFunction ResourceFunctionAt(int i);
        string[] GetItemsForService(string service);
        string[] GetAllResourceItemIds();
        string[] GetAllVendorIds();
        ResourceItem GetResourceItem(string itemId);
        Vendor GetVendor(string vendorId);
        bool IsVendorListComplete();
        string GetLowestCost(string itemId);
        string GetCost(string vendorId, string itemId);
    }

    /// <summary>
    /// Holds the items, vendors and resource functions in memory. The id arrays it gives are new
    /// at each call, so callers may sort them.
    /// </summary>
    public class VendorsManagerImpl : VendorsManager {
        private CertainPlf costFunction;
        private double costFunctionWeight;
        private bool vendorListComplete;
        /// <summary>
        /// SortedList keeps its keys ordered, which fixes the order of both id arrays and of
        /// GetItemsForService's result.
        /// </summary>
        private SortedList items = new SortedList();
        private SortedList vendors = new SortedList();
        /// <summary>
        /// Kept in the order added, so ResourceFunctionAt(i) follows the order of the
        /// resourceFunction elements as the loader reads them.
        /// </summary>
        private ArrayList resourceFunctions = new ArrayList();

        public VendorsManagerImpl(CertainPlf costFunction, double costFunctionWeight, bool vendorListComplete) {
            this.costFunction = costFunction;
            this.costFunctionWeight = costFunctionWeight;
            this.vendorListComplete = vendorListComplete;
        }

        public void AddResourceItem(ResourceItem item) {
            items[item.Id] = item;
        }

        public void AddResourceFunction(ResourceFunction fn) {
            resourceFunctions.Add(fn);
        }

        /// <summary>
        /// Each itemIds[i] is paired with costs[i], so costs must be at least as long as itemIds. A
        /// vendor id that is already present gets a fresh vendor, not a merge.
        /// </summary>
        public void AddVendor(string id, string label, string[] itemIds, string[] costs) {
            VendorImpl vendor = new VendorImpl(id, label);
            for (int i = 0; i < itemIds.Length; i++)
                vendor.AddItem(itemIds[i], costs[i]);
            vendors[id] = vendor;
        }

        public CertainPlf GetCostFunction() {
            return costFunction;
        }

        public double GetCostFunctionWeight() {
            return costFunctionWeight;
        }

        public int ResourceFunctionCount() {
            return resourceFunctions.Count;
        }

        public ResourceFunction ResourceFunctionAt(int i) {
            return (ResourceFunction) resourceFunctions[i];
        }

        /// <summary>
        /// Walks the items in id order and stops scanning an item's services at the first match, so
        /// an item that lists the service twice appears only once. With the sample data, feed gives
        /// hay and then oats.
        /// </summary>
        public string[] GetItemsForService(string service) {
            ArrayList result = new ArrayList();
            foreach (ResourceItem item in items.Values)
                for (int i = 0; i < item.ServicesCount(); i++)
                    if (item.ServiceAt(i).Equals(service)) {
                        result.Add(item.Id);
                        break;
                    }
            // An empty result gives an empty array, not null.
            return (string[]) result.ToArray(typeof(string));
        }

        /// <summary>
        /// The array is new at each call, so sorting or changing it leaves the list untouched.
        /// </summary>
        public string[] GetAllResourceItemIds() {
            string[] result = new string[items.Count];
            items.Keys.CopyTo(result, 0);
            return result;
        }

        public string[] GetAllVendorIds() {
            string[] result = new string[vendors.Count];
            vendors.Keys.CopyTo(result, 0);
            return result;
        }

        public ResourceItem GetResourceItem(string itemId) {
            return (ResourceItem) items[itemId];
        }

        public Vendor GetVendor(string vendorId) {
            return (Vendor) vendors[vendorId];
        }

        public bool IsVendorListComplete() {
            return vendorListComplete;
        }

        /// <summary>
        /// Returns null both for an unknown item and for an item stored without a lowest cost; the
        /// two cases cannot be told apart here.
        /// </summary>
        public string GetLowestCost(string itemId) {
            ResourceItem item = GetResourceItem(itemId);
            if (item == null)
                return null;
            return item.LowestCost;
        }

        /// <summary>
        /// "indefinite" where the vendor has no cost for the item, or is not known.
        /// </summary>
        public string GetCost(string vendorId, string itemId) {
            // The indexer yields null for an absent key, and that is what both null tests rely on.
            // In the sample data, barn has no hay entry, so getCost("barn", "hay") returns
            // "indefinite".
            VendorImpl vendor = (VendorImpl) vendors[vendorId];
            if (vendor == null || vendor.Costs[itemId] == null)
                return "indefinite";
            return (string) vendor.Costs[itemId];
        }
    }
}
