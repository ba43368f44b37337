using System.Collections;


namespace OrderElicitation
{
	/// <summary> Seperates the resources using a tree type structure. Resources that
	/// output the same resource type should be children of the parent resources. 
	/// </summary> 
	public class ItemType
	{
		private Hashtable answers = new Hashtable();
		public Hashtable Answers
		{
			get
			{
				return answers;
			}
			
		}
		private ItemType parentType;
		public ItemType ParentType
		{
			get
			{
				return parentType;
			}
			
		}
		
		private string name;
		
		public string Name
		{
			get
			{
				return name;
			}
			
		}
		private ArrayList childTypes = new ArrayList();
		public ArrayList ChildTypes
		{
			get
			{
				return childTypes;
			}
			
		}
		
		
		/// <summary> Creates a new ItemType.
		/// </summary>
		/// <parameter> name  
		/// </parameter>
		/// <parameter>parentType  
		/// </parameter>
		public ItemType(string name, ItemType parentType)
		{
			this.name = name;
			this.parentType = parentType;
		}
		
		/// <summary>
		/// No-op.
		/// </summary>
		public static void  init(ItemTypeInfo iti)
		{

		}
	}
}
