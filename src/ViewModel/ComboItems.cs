/*
 * Plain pairs of a bound value and its display text, one class per combo box, with no logic of
 * their own.
 */
using CCCT.Model;

namespace CCCT.ViewModel
{
    /// <summary>
    /// Items of the combo boxes: the value bound through SelectedValuePath and the text shown.
    /// </summary>
    public class ComboCodePageItem
    {
        public int CodePageIndex { get; set; }
        public string CodePageString { get; set; }
    }

    public class ComboAddressItem
    {
        public int AddressIndex { get; set; }
        public string AddressString { get; set; }
    }

    public class ComboDataFormatItem
    {
        /// <summary>
        /// The bound value is the enum itself, so the selection is already a ProfileData.dataFormat
        /// with no index to convert.
        /// </summary>
        public ProfileData.dataFormat ProfileDataFormat { get; set; }
        public string ProfileDataFormatString { get; set; }
    }

    public class ComboCryptoKeyItem
    {
        public int CryptoKeyIndex { get; set; }
        public string CryptoKeyString { get; set; }
    }

    public class ComboSystemItem
    {
        /// <summary>
        /// Likewise a ConfigCard.systemType, where the other items bind a plain int.
        /// </summary>
        public ConfigCard.systemType SystemIndex { get; set; }
        public string SystemString { get; set; }
    }

    public class ComboIdleColourItem
    {
        public int IdleColourIndex { get; set; }
        public string IdleColourString { get; set; }
    }
}
