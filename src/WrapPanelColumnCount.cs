/*
 * A WrapPanel that only adds a plain settable WrapWidth property for markup or code.
 */
using System.Diagnostics.Contracts;
using System.Windows.Controls;

namespace CCCT
{
    public class WrapPanelColumnCount : WrapPanel
    {
        public WrapPanelColumnCount()
        {
            
        }
        public int WrapWidth {get; set; }
    }
}
