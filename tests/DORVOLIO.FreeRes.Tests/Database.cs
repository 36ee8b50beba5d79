using DORVOLIO.FreeRes;
using DORVOLIO.Models.Restaurant;
using Microsoft.Data.Sqlite;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DORVOLIO.FreeRes.Tests;

/// <summary>
/// Each test gets a Service on a fresh SQLite file, as the program opens it.
/// </summary>
public abstract class Database : IDisposable
{
    private readonly string _file = Path.Combine(Path.GetTempPath(), $"freeres-{Guid.NewGuid():N}.db");

    protected Database()
    {
        Startup.Open($"Data Source={_file}");
        Startup.Options = new Service.ReportOptions();
        Service = new Service();
    }

    protected Service Service { get; }

    /// <summary>
    /// Writes an order and its lines as the till does, the order's total being the lines' total.
    /// </summary>
    protected static int AddOrder(ResOrders order, params ResOrderDetails[] lines)
    {
        order.SubTotal ??= lines.Sum(a => a.Total);
        var id = (int)Startup.fsql.Insert<ResOrders>().AppendData(order).ExecuteIdentity();
        foreach (var line in lines) line.OrderID = id;
        Startup.fsql.Insert<ResOrderDetails>().AppendData(lines).ExecuteAffrows();
        return id;
    }

    public virtual void Dispose()
    {
        SqliteConnection.ClearAllPools();
        File.Delete(_file);
    }
}
