/*
 * Fixes the running application as Utility and the registry root as Root, and turns each into its
 * text through StringEnum.GetStringValue, which reads the member's StringValue attribute.
 * CurrentSubKey joins the two strings into one registry path. The remaining enums only carry
 * StringValue strings for registry subkeys and database catalog names.
 */
using ZALDANO.Common;

namespace ZALDANO.Data.CurrentApp
{
    public static class EnumConfiguration
    {
        public static NortanexApplication CurrentApplication
        {
            get
            {
                // CurrentApplicationKey and CurrentSubKey both derive from this value, so changing
                // it moves both.
                return NortanexApplication.Utility;
            }
        }

        public static string CurrentApplicationKey
        {
            get
            {
                // For Utility this yields "Utility Billing\", with the trailing backslash taken
                // from the attribute.
                return StringEnum.GetStringValue(CurrentApplication);
            }
        }

        public static NortanexRegistry CurrentRoot
        {
            get
            {
                return NortanexRegistry.Root;
            }
        }

        public static string CurrentRootKey
        {
            get
            {
                return StringEnum.GetStringValue(CurrentRoot);
            }
        }

        /// <summary>
        /// Both parts end in a backslash, so plain concatenation forms the path: "Software\NORTANEX\" +
        /// "Utility Billing\" gives "Software\NORTANEX\Utility Billing\".
        /// </summary>
        public static string CurrentSubKey
        {
            get
            {
                return CurrentRootKey + CurrentApplicationKey;
            }
        }
    }
    /// <summary>
    /// Unlike NortanexApplication values, these strings carry no trailing backslash.
    /// </summary>
    public enum RegistryKeys
    {
        [StringValue("Report Studio")]
        ReportStudio,
        [StringValue("Jobs")]
        BackupUtilityJobs,

        [StringValue("Configuration")]
        Configuration,
        [StringValue("StartPage")]
        StartPage,
    }
    public enum DBCatalog
    {
        [StringValue("AuthDB")]
        Authentication,
        [StringValue("UtilityDB")]
        Utility,
        [StringValue("EntityDB")]
        Entity,
        [StringValue("BuildingDB")]
        Building,
    }
    public enum NortanexRegistry
    {
        [StringValue(@"Software\NORTANEX\")]
        Root
    }
    public enum NortanexApplication
    {
        [StringValue(@"IPS\")]
        IPS,
        [StringValue(@"Utility Billing\")]
        Utility,
        [StringValue(@"SQLBak\")]
        SqlBak,
        /// <summary>
        /// The empty string means a CurrentSubKey built on All would be just the root,
        /// "Software\NORTANEX\".
        /// </summary>
        [StringValue("")]
        All,
    }
}
