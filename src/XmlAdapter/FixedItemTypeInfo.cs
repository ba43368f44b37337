using System.Collections;

namespace OrderElicitation.XmlAdapter
{
	/// <summary> A fixed two-level item-type tree: one root type whose children are all the
	/// resource item ids of the VendorsInfo. Answers recorded for an item type and service are
	/// kept in that type's ItemType.Answers.
	/// </summary>
	public class FixedItemTypeInfo: ItemTypeInfo
	{
		private VendorsInfo vi;
		private ItemType root = new ItemType("root", null);
		private Hashtable types = new Hashtable();

		public FixedItemTypeInfo(VendorsInfo vi)
		{
			this.vi = vi;
		}

		public string RootItemType
		{
			get
			{
				return root.Name;
			}
		}

		public string getParentType(string childType)
		{
			ItemType parent = getType(childType).ParentType;
			if (parent == null)
				return null;
			return parent.Name;
		}

		public string[] getChildTypes(string parentType)
		{
			if (parentType.Equals(root.Name))
				return vi.getResourceItemIds();
			return new string[0];
		}

		/// <summary> The recorded answer where there is one; else Yes where the item lists the
		/// service; else Maybe.
		/// </summary>
		public YesNoMaybeSometimesUnknown supportsService(string itemType, string serviceType)
		{
			object answer = getType(itemType).Answers[serviceType];
			if (answer != null)
				return (YesNoMaybeSometimesUnknown) answer;
			ResourceItemInfo item = vi.getResourceItem(itemType);
			if (item != null)
				for (int i = 0; i < item.ServicesCount; i++)
					if (item.serviceAt(i).Equals(serviceType))
						return YesNoMaybeSometimesUnknown.Yes;
			return YesNoMaybeSometimesUnknown.Maybe;
		}

		public void supportsService(string itemType, string serviceType, YesNoMaybeSometimesUnknown val)
		{
			getType(itemType).Answers[serviceType] = val;
		}

		private ItemType getType(string name)
		{
			if (name.Equals(root.Name))
				return root;
			ItemType type = (ItemType) types[name];
			if (type == null) {
				type = new ItemType(name, root);
				types[name] = type;
			}
			return type;
		}
	}
}
