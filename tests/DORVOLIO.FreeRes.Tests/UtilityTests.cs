/*
 * Tests helpers of Service and of the enum, printer and logging types that need no database. A
 * Service built directly is used to generate schema SQL and to convert between lists and
 * DataTables. The other tests check enum labels and parsing, the list of printer ports, and
 * property change logs between two entities.
 */
using DORVOLIO.Models.Restaurant;
using System.IO.Ports;

namespace DORVOLIO.FreeRes.Tests;

public class UtilityTests
{
    /// <summary>
    /// These tests construct the service directly, without the Database base class.
    /// </summary>
    private readonly Service _service = new();

    [Fact]
    public void Schema_SQL_sets_a_default_or_adds_a_column_to_the_table()
    {
        // The single quote in the default value is doubled in the SQL. The brackets are taken off
        // the table name for the lookup.
        var sql = _service.TableColumnSetDefaultValue("[Orders]", "Status", "it's");

        Assert.Contains("WHERE sysobjects.name = N'Orders' AND syscolumns.name = N'Status'", sql);
        Assert.EndsWith("ALTER TABLE [Orders]  ADD  DEFAULT (('it''s')) FOR[Status];", sql);
        // 添加默认值 gives the same SQL as TableColumnSetDefaultValue.
        Assert.Equal(sql, _service.添加默认值("[Orders]", "Status", "it's"));
        Assert.EndsWith("ALTER TABLE Orders  ADD Tip decimal(19,4) DEFAULT 0;", _service.TableAddColumn("Orders", "Tip", "decimal(19,4)", "0"));
        // Without a default value, a blank is left where DEFAULT would go.
        Assert.EndsWith("ALTER TABLE Orders  ADD Tip int ;", _service.TableAddColumn("Orders", "Tip", "int"));
        // The column is added only when the table has no column of that name.
        Assert.StartsWith("IF NOT EXISTS (SELECT syscolumns.name FROM sysobjects", _service.TableAddColumn("Orders", "Tip", "int"));
    }

    [Fact]
    public void A_list_becomes_a_DataTable_and_back()
    {
        var configs = new List<configWeb> { new() { ID = 1, keyname = "tel", kevalue = "944", Descr = "电话" }, new() { ID = 2, keyname = "Ver", KeyType = 3 } };

        var table = _service.GenericToDataTable(configs);
        // Columns follow the property order of configWeb.
        Assert.Equal(new[] { "ID", "keyname", "kevalue", "Descr", "KeyType" }, table.Columns.Cast<System.Data.DataColumn>().Select(a => a.ColumnName));
        Assert.Equal("944", table.Rows[0]["kevalue"]);

        var back = _service.DataTableToGeneric<configWeb>(table);
        // Values missing from the table come back as null for strings and 0 for KeyType.
        Assert.Equal(new[] { ("tel", "944", 0), ("Ver", null, 3) }, back.Select(a => (a.keyname, a.kevalue, a.KeyType)));
    }

    [Fact]
    public void Enum_helpers_give_labels_and_parse_member_names()
    {
        Assert.Equal("厨单", Enums.PrintType.cook.DescriptionAttr());
        Assert.Equal("Pers", Enums.BtnFunction.Pers.DescriptionAttr());
        // A value that is not defined in the enum gives its number as text.
        Assert.Equal("99", ((Enums.PrintType)99).DescriptionAttr());

        Assert.Equal(Enums.BtnFunction.ChangeDesk, "ChangeDesk".ToBtnEnum());
        // An unknown name falls back to flpDesk.
        Assert.Equal(Enums.BtnFunction.flpDesk, "nothing".ToBtnEnum());
        Assert.Equal(Enums.PrintType.bar, "bar".ToPrintTypeEnum());
        // The label "酒水单" parses to ticket.
        Assert.Equal(Enums.PrintType.ticket, "酒水单".ToPrintTypeEnum());

        Assert.Equal("T-CompanyName", Enums.FormatConfigKey(Enums.ConfigKey.T_CompanyName));
        // Underscores in key names become hyphens, and names without one stay as they are.
        Assert.Equal("Printer", Enums.FormatConfigKey(Enums.ConfigKey.Printer));
    }

    [Fact]
    public void The_port_list_starts_afresh_with_the_printer_ports_then_the_serial_ports()
    {
        var first = Printer_Escpos.ListAllPorts();
        var second = Printer_Escpos.ListAllPorts();

        // The fixed printer names come first, followed by whatever serial ports the machine
        // reports.
        Assert.Equal(new[] { "LPT1", "LPT2", "USB", "Pi", @"\\网络打印机" }.Concat(SerialPort.GetPortNames()), second);
        Assert.Equal(first, second);
        // Each call builds a new list, so repeated calls never add to an earlier result.
        Assert.NotSame(first, second);
    }

    [Fact]
    public void The_change_log_holds_each_changed_tracked_property_under_its_display_name()
    {
        var date = DateTime.Now;
        var before = new Entity { Account = "a", Id = Guid.NewGuid(), OId = null, A = "x", B = 1, C = true, Date = date };
        // Account, A and B change. Id also changes, but it produces no log entry.
        var after = new Entity { Account = "b", Id = Guid.NewGuid(), OId = "", A = "y", B = 2, C = true, Date = date };

        var logs = before.GetPropertyLogs(after).ToList();

        // A is logged under its display name "第一个字段". The equal C and Date produce no entry, and
        // neither does OId going from null to empty.
        Assert.Equal(new[] { "Account", "B", "第一个字段" }, logs.Select(a => a.PropertyName).Order());
        // Passing a display name limits the log to that one property.
        var a = Assert.Single(before.GetPropertyLogs(after, "第一个字段"));
        Assert.Equal(("x", "y"), (a.OldValue, a.NewValue));
    }
}
