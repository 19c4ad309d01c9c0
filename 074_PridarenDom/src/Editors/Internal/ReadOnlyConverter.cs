/*
 * Type converter that reports no source type as convertible, so a property using it cannot be
 * edited from text.
 */
using System;
using System.Drawing.Design;


using System.Windows.Forms;
using System.Windows.Forms.Design;

using System.ComponentModel;
using Pridaren.Editors.PropertyEditing;

namespace Pridaren.Dom.Editors.Internal
{
	public class ReadOnlyConverter : TypeConverter
	{
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type type)
        {
            return false;
        }
	}
}
