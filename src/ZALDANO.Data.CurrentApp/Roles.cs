/*
 * Lists the user roles. Each role has a StringValue text plus a Role attribute with a name and a
 * description, and in every member the StringValue text matches the Role name.
 */
using ZALDANO.Common;

namespace ZALDANO.Data.CurrentApp
{
    public enum Roles
    {
        [StringValue("Security Administration")][Role("Security Administration", "Security administration; manage users, groups, & privileges")] SecurityAdmin,
        [StringValue("System Administration")][Role("System Administration", "Software administration; system settings")] SysAdmin,
        [StringValue("Reporting")][Role("Reporting", "Reporting role")] Reporting,
        [StringValue("General User")][Role("General User", "General user role")] GeneralUser,
        [StringValue("Relevy / Disconnect")][Role("Relevy / Disconnect", "Relevy and disconnect letters")] RelevyUser,
    }
    
}
