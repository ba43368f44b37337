/*
 * Wraps the SpaceTime vendor-order data model objects so the elicitation code can read them
 * through its VendorInfo, ResourceItemInfo, ResourceFunctionInfo, CertainPlfInfo, VendorsInfo and
 * ItemTypeInfo interfaces. Most members pass straight through to the wrapped object. Nested
 * objects are returned inside a new adapter on each access, so two reads give two different
 * adapter instances. Writes go back through casts to the concrete VendorImpl and
 * VendorsManagerImpl types. VendorsManagerAdapter is the root adapter: it takes the vendors
 * manager and the starting cost from a SpaceTimeDataAdapter, and it hands item-type questions to a
 * FixedItemTypeInfo built around itself.
 */
using System;
using SpaceTime.DataModel.VendorOrders;
using SpaceTime.DataModel;


namespace OrderElicitation.DataModelAdapter {
    public class VendorAdapter : VendorInfo {
        private Vendor vendor;

        public VendorAdapter(Vendor vendor) {
            this.vendor = vendor;
        }

        public string Id {
            get {return vendor.Id;}
        }
        
        public string Label {
            get { return vendor.Label; }
        }

        /// <summary>
        /// Writes three numbered lines to standard error saying whether the vendor, the item and
        /// the cost are null. It then adds the item by its Id and cost through the concrete
        /// VendorImpl. A vendor of another Vendor type fails the cast with InvalidCastException,
        /// and a null item throws when its Id is read.
        /// </summary>
        public void addItem(ResourceItemInfo item, string cost) {
            int i =0;
            System.Console.Error.WriteLine("" + (++i) + ":: " + (this.vendor == null));
            System.Console.Error.WriteLine("" + (++i) + ":: " + (item == null));
            System.Console.Error.WriteLine("" + (++i) + ":: " + (cost == null));
            ((VendorImpl)vendor).AddItem(item.Id,cost);
        }
    }

    public class ResourceItemAdapter : ResourceItemInfo {
        private ResourceItem item;

        public ResourceItemAdapter(ResourceItem item) {
            this.item = item;
        }

        public string Id {
            get { return item.Id; }
        }

        public string Name {
            get { return item.Name; }
        }

        public int CostType {
            get { return item.CostType; }
        }

        public int ServicesCount {
            get { return item.ServicesCount(); }
        }

        public string serviceAt(int i) {
            return item.ServiceAt(i);
        }

    }

    public class ResourceFunctionAdapter : ResourceFunctionInfo {
        private ResourceFunction fn;
        public ResourceFunctionAdapter(ResourceFunction fn) {
            this.fn = fn;
        }

        /// <summary>
        /// A null ScorePlf is not caught here, so the NullReferenceException from the adapter
        /// constructor reaches the caller, unlike in CostPlf.
        /// </summary>
        public CertainPlfInfo ScorePlf {
            get { return new CertainPlfAdapter(fn.ScorePlf); } 
        }

        public CertainPlfInfo CostPlf {
            get {
                // Returns null when the function has no cost PLF: CertainPlfAdapter throws
                // NullReferenceException for a null argument, and this catch turns that into null.
                // The same catch also hides a NullReferenceException from a null wrapped function.
                try {
                    return new CertainPlfAdapter(fn.CostPlf);
                } catch (NullReferenceException) {
                    return null;
                }
            }
        }

        public string EventId {
            get { return fn.EventId;}
        }

        public string Service {
            get { return fn.Service; }
        }
    }

    public class CertainPlfAdapter : CertainPlfInfo {
        public CertainPlf plf;

        public CertainPlfAdapter(CertainPlf plf) {
            this.plf = plf;
            
            // The field is set before this check, but the throw means no adapter around a null PLF
            // ever reaches a caller. CostPlf relies on this exact exception type.
            if (plf == null)
                throw new NullReferenceException("PLF is null");
        }

        public double getX(int ix) {
            return plf.GetX(ix);
        }

        public double getY(int ix) {
            return plf.GetY(ix);
        }

        public double getYatX(double x) {
            return plf.GetYatX(x);
        }

        public int Size {
            get { return plf.Size(); }
        }

    }

    public class VendorsManagerAdapter : VendorsInfo,ItemTypeInfo {
        private VendorsManager vm;
        private string startingCost = "0";
        public VendorsManagerAdapter(SpaceTimeDataAdapter dAdapt) {
            // Reads the "totalInitialCost" money value from the node with id "grass" and keeps it
            // as a string. Both StartingCost and TotalInitialCost return that string.
            this.vm = dAdapt.GetVendorsManager();
            this.startingCost = dAdapt.GetNodeById("grass").GetProperty("totalInitialCost").MoneyValue.ToString();
            this.iti = new XmlAdapter.FixedItemTypeInfo(this);
        }

        public ResourceFunctionInfo[] ResourceFunctions {
            get {
                // Builds a fresh array of new adapters on each read, one per resource function, in
                // the manager's index order.
                ResourceFunctionInfo[] result = new ResourceFunctionInfo[vm.ResourceFunctionCount()];
                for (int i = 0 ; i < vm.ResourceFunctionCount(); i++) 
                    result [i] = new ResourceFunctionAdapter(vm.ResourceFunctionAt(i));

                return result;
                
            }
        }

        public void addVendor (string newVendorName)  {
            ((VendorsManagerImpl)vm).AddVendor (newVendorName, newVendorName, new String [0], new String [0]);
        } 

        public CertainPlfInfo CostFunction {
            get { return new CertainPlfAdapter(vm.GetCostFunction()); }
        }

        public double CostFunctionWeight {
            get { return vm.GetCostFunctionWeight(); }
        }

        public string[] getItemsForService(string serviceName) {
            return vm.GetItemsForService(serviceName);
        }

        public string[] getResourceItemIds() {
            return vm.GetAllResourceItemIds();
        }

        public string[] getVendorIds() {
            return vm.GetAllVendorIds();
        }

        public ResourceItemInfo getResourceItem(string itemName) {
            // Returns null rather than an adapter when the manager has no item by that name, so
            // callers must check; getVendor below follows the same rule.
            ResourceItem item = vm.GetResourceItem(itemName);
            if (item == null)
                return null;
            return new ResourceItemAdapter(item);
        }

        public VendorInfo getVendor(string vendorName) {
            Vendor vendor = vm.GetVendor(vendorName);
            if (vendor == null)
                return null;
            return new VendorAdapter(vendor);
        }

        public bool hasCompleteVendorList() {
            return vm.IsVendorListComplete();
        }

        public string TotalInitialCost {
            get {return this.StartingCost;}
        }

        public string StartingCost {
            get {return startingCost;}
        }

        public double getLowestCost(string itemName) {
            // Uses the manager's stored lowest cost, parsed as a double, when there is one.
            // Otherwise it takes the minimum parsable cost over every vendor. Costs that aren't
            // numbers are skipped silently, other parse errors such as a null cost are printed
            // with a "PROB: " prefix, and NaN is returned when no vendor gave a usable cost.
            // Example: vendor costs "12", "n/a" and "9" yield 9.
            string lowestCost = vm.GetLowestCost(itemName);
            if (lowestCost == null) { // fallback to using getCost
                double min = double.PositiveInfinity;
                foreach (string key in getVendorIds()) {
                    string cost = getCost(key,itemName);
                    try {
                        min = Math.Min(min,double.Parse(cost));
                    } catch (FormatException) {
                    } catch (Exception e) {
                        Console.Error.WriteLine("PROB: " + e);
                    }
                }
                if (min < double.PositiveInfinity)
                    return min;
                else return double.NaN;    
            } else return double.Parse(lowestCost);
        }

        public string getCost(string vendorName, string itemName) {
            return vm.GetCost(vendorName,itemName);
        }

        public void setCost(string vendorName, string itemName, string cost) {
            // If GetVendor returns null for the name, the cast still succeeds and the SetItemCost
            // call then throws NullReferenceException.
            VendorImpl vimpl = (VendorImpl) vm.GetVendor(vendorName);
            vimpl.SetItemCost(itemName,cost);
        }

        public string RootItemType {
            get { return iti.RootItemType; }
        }

        public string getParentType(string childType) {
            return iti.getParentType(childType);
        }

        public string[] getChildTypes(string parentType) {
            return iti.getChildTypes(parentType);    
        }

        public YesNoMaybeSometimesUnknown supportsService(string itemType, string serviceType) {
            return iti.supportsService(itemType,serviceType);
        }

        public void supportsService(string itemType, string serviceType, YesNoMaybeSometimesUnknown val) {
            iti.supportsService(itemType,serviceType,val);
        }

        /// <summary>
        /// Set at the end of the constructor with this adapter passed in; every ItemTypeInfo member
        /// above delegates to it.
        /// </summary>
        private ItemTypeInfo iti;
    }

    
}
