/*
 * Clothing gets the handler that also sets materials; every other type gets the plain
 * ObjectHandler.
 */
namespace Home.Dcc.Object.Handlers
{
    public static class HandlerFactory
    {
        public static IObjectHandler GetHandlerFromObjectType(ObjectType objectType)
        {
            return (objectType == ObjectType.Clothing) ? new ClothingObjectHandler() : new ObjectHandler(objectType);
        }
    }
}
