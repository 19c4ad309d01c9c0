/*
 * Names one group in the facade chooser and lists the facade types shown under it, in the order
 * they are meant to appear. The list box displays Name. The list is held by reference, not copied.
 */
using System;
using System.Collections.Generic;

namespace Home.Object.Controls.FacadeTable
{
    public class FacadeInfo
    {
        string _name;
        List<FacadeType> _facadeTypes;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public List<FacadeType> FacadeTypes
        {
            get { return _facadeTypes; }
            set { _facadeTypes = value; }
        }

        public FacadeInfo(string name, List<FacadeType> facadeTypes)
        {
            this._name = name;
            this._facadeTypes = facadeTypes;
        }
    }
}
