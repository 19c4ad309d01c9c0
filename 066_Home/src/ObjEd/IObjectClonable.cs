namespace Home.Object
{
	/// <summary>
	/// An object part that can be copied for pasting: the copy belongs to no object until it is added.
	/// </summary>
	public interface IObjectClonable
	{
		IParentable Clone(IObjectDef owner);
	}
}
