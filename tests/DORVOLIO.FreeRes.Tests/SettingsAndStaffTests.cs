/*
 * Tests the settings and staff-user operations of the service against the database from the
 * Database base class. Settings are configWeb rows, each with a key, a value and a description.
 * They are added, edited and read through several views: the full list, a lite list, one value and
 * JSON. Staff users are ConfigLite rows handled by add, edit, update and delete calls, and any
 * user marked hidden is left out of each list.
 */
using DORVOLIO.Models.Restaurant;

namespace DORVOLIO.FreeRes.Tests;

public class SettingsAndStaffTests : Database
{
    /// <summary>
    /// Every setting in these tests goes through this helper, so each one gets an ID in the order
    /// it was added.
    /// </summary>
    private void AddConfig(string key, string value, string descr)
    {
        Service.AddConfig(new configWeb { keyname = key, kevalue = value, Descr = descr });
    }

    [Fact]
    public void Settings_are_added_edited_updated_read_and_deleted()
    {
        AddConfig("Printer", "LPT1", "打印机");
        var printer = Service.LoadConfigs().Single();
        printer.Descr = "Impresora";
        // EditConfig saves the description change and reports one row.
        Assert.Equal(1, Service.EditConfig(printer));
        printer.kevalue = "USB";
        // The object form saves the value, and the key form then overwrites it.
        Assert.Equal(1, Service.UpdateConfig(printer));
        Assert.Equal(1, Service.UpdateConfig("Printer", "Pi"));

        Assert.Equal("Pi", Service.GetConfig("Printer"));
        var saved = Assert.Single(Service.LoadConfigs());
        Assert.Equal("Impresora", saved.Descr);
        Assert.Equal("Pi", Assert.Single(Service.LoadConfigsLite()).kevalue);
        // LoadCfgs2Json maps each key to its value.
        Assert.Equal("Pi", (string)Service.LoadCfgs2Json()["Printer"]);

        // Deleting goes by ID, not by key.
        Assert.Equal(1, Service.DeleteConfig(printer.ID));
        Assert.Empty(Service.LoadConfigsLite());
    }

    [Fact]
    public void LoadConfigs_hides_undescribed_and_licence_keys_and_orders_by_id_or_by_description_when_searching()
    {
        AddConfig("tel", "944000000", "电话");
        AddConfig("SiteName", "Bar Pepe", "网站名称");
        AddConfig("Hidden", "x", "");
        AddConfig("km800", "1", "km800");
        AddConfig("ExpiredDate", "2030-01-01", "ExpiredDate");
        AddConfig("adress", "Calle Mayor 1", "地址");

        // The setting with an empty description is hidden, and so are km800 and ExpiredDate. The
        // rest keep the order in which they were added.
        Assert.Equal(new[] { "tel", "SiteName", "adress" }, Service.LoadConfigs().Select(a => a.keyname));
        // The search matches the description, the value or the key.
        Assert.Equal(new[] { "SiteName" }, Service.LoadConfigs("Pepe").Select(a => a.keyname));
        Assert.Equal(new[] { "tel" }, Service.LoadConfigs("电话").Select(a => a.keyname));
        // "a" matches both settings, and a search is ordered by description, not by ID.
        Assert.Equal(new[] { "adress", "SiteName" }, Service.LoadConfigs("a").Select(a => a.keyname));
    }

    [Fact]
    public void Config_keys_lose_T_in_json_and_one_key_is_updated_alone()
    {
        // FormatConfigKey turns T_CompanyName into the stored key "T-CompanyName".
        AddConfig(Enums.FormatConfigKey(Enums.ConfigKey.T_CompanyName), "Bar Pepe", "店名");
        AddConfig("tel", "944000000", "电话");

        Assert.Equal(1, Service.UpdateConfig("tel", "945111111"));

        var json = Service.LoadCfgs2Json();
        // In the JSON the "T-" prefix is dropped from the key, while GetConfig still needs the
        // full key.
        Assert.Equal(new[] { "CompanyName", "tel" }, json.Properties().Select(a => a.Name));
        Assert.Equal("Bar Pepe", (string)json["CompanyName"]);
        Assert.Equal("945111111", Service.GetConfig("tel"));
        Assert.Equal("Bar Pepe", Service.GetConfig("T-CompanyName"));
        // A key that does not exist gives null.
        Assert.Null(Service.GetConfig("nothing"));
    }

    [Fact]
    public void Staff_users_are_added_edited_and_deleted()
    {
        Service.AddUser(new ConfigLite { Username = "ana", UserPW = "1", ConfigK = true });
        Service.AddUser(new ConfigLite { Username = "luis", UserPW = "2" });
        // ana was added first and is not hidden, so she is the top user.
        var ana = Service.GetTop1User();
        // UidPublic puts the bracketed 1 in front of the username.
        Assert.Equal("[1]ana", ana.UidPublic);
        Assert.True(ana.ConfigK);

        ana.ReportDay = true;
        // EditUser, the object form of UpdateUser, and the id-and-password form each report one
        // row changed.
        Assert.Equal(1, Service.EditUser(ana));
        ana.Language = "es";
        Assert.Equal(1, Service.UpdateUser(ana));
        Assert.Equal(1, Service.UpdateUser(ana.EmployeeID, "secret"));

        var saved = Service.GetUser().First();
        Assert.True(saved.ReportDay);
        Assert.Equal("es", saved.Language);
        Assert.Equal("secret", saved.UserPW);
        // In this list the username is carried in UserID.
        Assert.Equal(new[] { "ana", "luis" }, Service.GetUserNameOnly().Select(a => a.UserID));

        Assert.Equal(1, Service.DeleteUser(ana.EmployeeID));
        // After ana is deleted, luis is the only user left.
        Assert.Equal("luis", Assert.Single(Service.GetUserRes()).UserID);
    }

    [Fact]
    public void Hidden_users_are_left_out_of_every_list()
    {
        // The hidden admin is added first, so the top user would be admin if hidden users were not
        // skipped.
        Service.AddUser(new ConfigLite { Username = "admin", User_hide = true });
        Service.AddUser(new ConfigLite { Username = "ana" });

        Assert.Equal("ana", Service.GetTop1User().Username);
        Assert.Equal("ana", Assert.Single(Service.GetUser()).Username);
        Assert.Equal("ana", Assert.Single(Service.GetUserNameOnly()).UserID);
        Assert.Equal("ana", Assert.Single(Service.GetUserRes()).UserID);
    }

    [Fact]
    public void UpdateUserRes_replaces_the_password_and_the_IgnorePassword_form_keeps_it()
    {
        Service.AddUser(new ConfigLite { Username = "ana", UserPW = "old" });
        var ana = Service.GetUserRes().Single();

        ana.UserPW = "typed";
        ana.ConfigK = true;
        // The other fields are saved, but the stored password is not replaced by the typed one.
        Assert.Equal(1, Service.UpdateUserResIgnorePassword(ana));
        var kept = Service.GetUserRes().Single();
        Assert.Equal("old", kept.UserPW);
        Assert.True(kept.ConfigK);

        // UpdateUserRes writes the typed password as well.
        Assert.Equal(1, Service.UpdateUserRes(ana));
        Assert.Equal("typed", Service.GetUserRes().Single().UserPW);
    }
}
