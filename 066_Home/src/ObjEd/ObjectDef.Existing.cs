using System.Collections.Generic;

namespace Home.Object
{
	internal partial class ObjectDef
	{
		/// <summary>
		/// Adds a component that already holds data (a removed or copied one): its values and bags
		/// are written to the object's files again. Lists are kept in the component's data only.
		/// </summary>
		public void AddExistingComponent(ObjectComponent com)
		{
			AddComponent(com);
			foreach (KeyValuePair<string, object> member in new Dictionary<string, object>(com.GetData()))
			{
				if (member.Value is ObjectBag)
				{
					AddExistingObjectBag((ObjectBag)member.Value, com);
				}
				else if (!(member.Value is ObjectList))
				{
					com.SetValue(member.Key, member.Value);
				}
			}
		}

		/// <summary>
		/// Adds a new bag under parent with the name and values of an existing one (nested bags
		/// too) and returns it.
		/// </summary>
		public ObjectBag AddExistingObjectBag(ObjectBag bag, IParentable parent)
		{
			ObjectBag new_bag = AddObjectBag(bag.Name, parent);
			foreach (KeyValuePair<string, object> member in bag)
			{
				if (member.Value is ObjectBag)
				{
					AddExistingObjectBag((ObjectBag)member.Value, new_bag);
				}
				else if (!(member.Value is ObjectList))
				{
					new_bag[member.Key] = member.Value;
				}
			}
			return new_bag;
		}
	}
}
