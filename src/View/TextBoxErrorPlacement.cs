using System;
using System.Windows.Controls;

namespace CCCT.View
{
    // Class to allow adjustment of where the errors are shown for textbox fields
    public class TextBoxErrorPlacement : TextBox
    {
        /// <summary>
        /// These are plain properties, not dependency properties, so they cannot be binding
        /// targets.
        /// </summary>
        public Int32 ErrorLeftMargin { get; set; }
        public Int32 RightMargin { get; set; }
        public Int32 ErrorTopMargin { get; set; }
        public Int32 BottomMargin { get; set; }
    }
}
