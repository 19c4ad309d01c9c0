/*
 * Pairs an animation's name and file with an ObjectLocalResource of kind "anim", either building
 * that resource from the name and file or taking Name and File from an existing one.
 */
using System;
using Home.Object;

#pragma warning disable 0219 // variable assigned but not used.

namespace Home.RepertoireEditor
{
    public class AnimResource
    {
        public String Name;
        public String File;
        public ObjectLocalResource ObjResource;

        public AnimResource(String name, String file)
        {
            ObjResource = new ObjectLocalResource(name, "anim", file, true, null);
            Name = name;
            File = file;
        }

        public AnimResource(ObjectLocalResource res)
        {
            ObjResource = res;
            Name = res.Name;
            File = res.File;
        }

    }
}
