namespace OrderElicitation
{
    /// <summary>
    /// Unknown is a separate answer from Maybe and Sometimes.
    /// </summary>
    public enum YesNoMaybeSometimesUnknown { Yes, No, Maybe, Sometimes, Unknown }

    public interface ItemTypeInfo
    {
        //provides label of item type of item at root of tree.
        string RootItemType { get; }

        //returns item type of parent of given item
        string getParentType(string childType);

        //returns an array of possible types of immediate children of the given type of item 
        string[] getChildTypes(string parentType);


        YesNoMaybeSometimesUnknown supportsService(string itemType, string serviceType);

        /// <summary>
        /// Overload with an extra value argument records whether the item type supports the
        /// service; the two-argument form reads it back.
        /// </summary>
        void supportsService(string itemType, string serviceType, YesNoMaybeSometimesUnknown val);


    }



    public interface VendorsInfo
    {

        double  CostFunctionWeight
        {
            get;
        }

        CertainPlfInfo CostFunction
        {
            get;
        }
        /// <summary>
        /// Total initial cost is exposed as a string, as item costs are in getCost and setCost.
        /// </summary>
        string TotalInitialCost
        {
            get;
        }

        //returns the cost of item from vendorName
        string getCost(string vendorName, string itemName);

        //set the cost of an item at a vendor
        void setCost(string vendorName, string itemName, string cost);
        //returns lowest cost of item 
        double getLowestCost( string itemName);

        //returns an array of names of items for a service
        string[] getItemsForService(string serviceName);
        //get list of all item names
        string[] getResourceItemIds();

         string[] getVendorIds();

        ResourceItemInfo getResourceItem(string itemName);
        VendorInfo getVendor(string vendorName);

        //add new vendor
        void addVendor(string newVendorName);

        /// <summary>
        /// Reports whether the vendor list is taken as complete.
        /// </summary>
        bool hasCompleteVendorList();

        /// <summary>
        /// Each entry pairs a service and event id with its own score and cost functions.
        /// </summary>
        ResourceFunctionInfo[] ResourceFunctions
        {
            get;
        }
    }

    public interface VendorInfo
    {
        string Id
        {
            get;
        }

        string Label
        {
            get;
        }
        /// <summary>
        /// The cost is passed as a string, matching setCost.
        /// </summary>
        void addItem(ResourceItemInfo item, string cost);
    }

    public interface ResourceItemInfo
    {
        string Id
        {
            get;
        }

        string Name
        {
            get;
        }
        int CostType
        {
            get;
        }
        int ServicesCount
        {
            get;
        }

        string serviceAt(int i);
    }

    public interface CertainPlfInfo
    {
        double getX(int ix);
        double getY(int ix);
        double getYatX(double x);
        int Size
        {
            get;
        }
    }

    public interface ResourceFunctionInfo
    {
        CertainPlfInfo ScorePlf
        {
            get;
        }
        CertainPlfInfo CostPlf
        {
            get;
        }
        string EventId
        {
            get;
        }
        string Service
        {
            get;
        }

    }
}
