using Pridaren.VectorMath;

namespace Pridaren.Dom
{
    /// <summary>Helpers for Dom objects; also extension methods (domObject.GetVector())</summary>
    public static class DomObjectUtil
    {
        /// <summary>Gets the vector an object holds as its value (a list of three floats); zero for null or no value</summary>
        public static Vec3F GetVector(this DomObject domObject)
        {
            float[] values = domObject != null ? domObject.Value as float[] : null;
            return values != null && values.Length >= 3 ? new Vec3F(values) : new Vec3F();
        }

        /// <summary>Sets the object's value to the vector (a list of three floats)</summary>
        public static void SetVector(this DomObject domObject, Vec3F vector)
        {
            domObject.Value = new float[] { vector.X, vector.Y, vector.Z };
        }

        /// <summary>Gets the box an object holds as its value (six floats: min, then max); null for no value</summary>
        public static Box GetBox(this DomObject domObject)
        {
            float[] values = domObject != null ? domObject.Value as float[] : null;
            if (values == null || values.Length < 6)
                return null;
            return new Box(new Vec3F(values[0], values[1], values[2]), new Vec3F(values[3], values[4], values[5]));
        }

        /// <summary>Sets the object's value to the box (six floats: min, then max)</summary>
        public static void SetBox(this DomObject domObject, Box box)
        {
            domObject.Value = new float[] { box.Min.X, box.Min.Y, box.Min.Z, box.Max.X, box.Max.Y, box.Max.Z };
        }

        /// <summary>Sets the object's value to a copy of the matrix's 16 floats</summary>
        public static void SetMatrix(this DomObject domObject, Matrix4F matrix)
        {
            domObject.Value = (float[])matrix.M.Clone();
        }

        /// <summary>Runs the Construct of each of the object's IConstructible interfaces (a new object's initial children and values)</summary>
        public static void Construct(this DomObject domObject)
        {
            foreach (IConstructible constructible in domObject.CreateInterfaces<IConstructible>())
                constructible.Construct();
        }

        /// <summary>Gets another interface of the Dom object that the interface views, or null</summary>
        public static T As<T>(this IDomObjectInterface domInterface) where T : class
        {
            return domInterface.InternalObject.CreateInterface<T>();
        }

        /// <summary>Gets whether the Dom object that the interface views has the interface T</summary>
        public static bool Is<T>(this IDomObjectInterface domInterface) where T : class
        {
            return domInterface.InternalObject.CanCreateInterface<T>();
        }

        /// <summary>Makes a child of the element under the viewed object (not yet added) and gives its interface T</summary>
        public static T CreateChild<T>(this IDomObjectInterface domInterface, DomMetaElement metaElement) where T : class
        {
            return domInterface.InternalObject.CreateChild(metaElement).CreateInterface<T>();
        }

        /// <summary>Makes a child of the named element under the viewed object (not yet added) and gives its interface T</summary>
        public static T CreateChild<T>(this IDomObjectInterface domInterface, string childName) where T : class
        {
            return domInterface.InternalObject.CreateChild(childName).CreateInterface<T>();
        }
    }
}
