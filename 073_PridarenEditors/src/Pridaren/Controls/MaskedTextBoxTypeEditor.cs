/*
 * UITypeEditor that reports a modal editing style whenever it gets a context with an instance, and
 * otherwise defers to the base class's style.
 */
namespace Pridaren.Controls
{
    using System.ComponentModel;
    using System.Drawing.Design;

    public class MaskedTextBoxTypeEditor : UITypeEditor
    {
        public MaskedTextBoxTypeEditor()
        {
        }
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context != null && context.Instance != null) {
                return UITypeEditorEditStyle.Modal;
            }
            return base.GetEditStyle(context);
        }
    }
}
