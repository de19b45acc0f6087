/*
 * A combo box item whose text form is its content's ToString, and an extension that reports
 * whether any entry of an item collection has exactly a given text.
 */
using System.Windows.Controls;
namespace JalneLor
{
    public class ComboBoxItemEx : ComboBoxItem
    {
        public ComboBoxItemEx() : base()
        {
        }

        public ComboBoxItemEx(string content)
        {
            this.Content = content;
            CommonFunc.ForceFlowDirection(this);
        }

        public override string ToString()
        {
            // Goes through the implicit string conversion, so a null Content, as left by the
            // parameterless constructor, throws here.
            return (string)this;
        }

        public static implicit operator string(ComboBoxItemEx item)
        {
            return item.Content.ToString();
        }
    }

    public static class ComboBoxEx
    {
        public static bool ContainsString(this ItemCollection items, string elem)
        {
            foreach (object item in items)
            {
                if (item.ToString() == elem)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
