/*
 * Checks the Service's categories, products, per-product units on order and print task list, each
 * test on an empty database from the Database base class. Categories and products are seeded
 * through the Service; the tests then compare listings in order, which follow print group,
 * category and code. GetProducts takes four arguments: whether to fill Picture, a category id
 * (null or -1 for every category), search text, and whether the search matches only at the start.
 * The last test covers the task list, where a task stays pending until it gets a code.
 */
using DORVOLIO.Models.Restaurant;

namespace DORVOLIO.FreeRes.Tests;

public class MenuAndTaskListTests : Database
{
    private int AddCategory(string name, int? printGroup)
    {
        Service.AddCategories(new ResCategories { CategoryName = name, PrintGroup = printGroup });
        // The new category has the highest id on a fresh table, so this returns its id.
        return Service.LoadCategories().Max(a => a.CategoryID);
    }

    private void AddProduct(string code, string name, int? categoryId, string name2 = null)
    {
        // Every product stores "jpg" as its picture, so an empty Picture in a listing means it was
        // not loaded.
        Service.AddProduct(new ResProducts { UserCode = code, ProductName = name, ProductName2 = name2, CategoryID = categoryId, Picture = "jpg" });
    }

    [Fact]
    public void Categories_and_products_are_added_edited_listed_and_deleted()
    {
        var bebidas = AddCategory("Bebidas", 1);
        var category = Service.LoadCategories().Single();
        category.CategoryName = "Vinos";
        Assert.Equal(1, Service.EditCategories(category));
        Assert.Equal(1, Service.CategorieCount);

        // NextProductCode is 1 on an empty table and 2 once code "1" exists.
        Assert.Equal(1, Service.NextProductCode);
        AddProduct("1", "Rioja", bebidas);
        Assert.Equal(2, Service.NextProductCode);
        // Passing true as the first argument loads Picture, which comes back as "jpg".
        var product = Service.GetProducts(true, null, null, false).Single();
        Assert.Equal(("Vinos", "jpg"), (product.CategoryName, product.Picture));
        product.UnitPrice = 12.5m;
        Assert.Equal(1, Service.EditProduct(product));
        // Category, the prefix "Rio" and the start-only flag all narrow to Rioja.
        Assert.Equal(12.5m, Service.GetProducts(false, bebidas, "Rio", true).Single().UnitPrice);
        Assert.Equal(1, Service.ProductCount());

        Assert.Equal(1, Service.DeleteProduct(product.ProductID));
        Assert.Equal(1, Service.DeleteCategories(bebidas));
        Assert.Equal(0, Service.CategorieCount);
        Assert.Empty(Service.GetProducts(false, null, null, false));
    }

    [Fact]
    public void Categories_go_by_print_group_then_id_and_products_by_group_category_and_code()
    {
        var postres = AddCategory("Postres", 2);
        var entrantes = AddCategory("Entrantes", 1);
        var bebidas = AddCategory("Bebidas", 1);
        AddProduct("10", "Flan", postres);
        AddProduct("9", "Natillas", postres);
        AddProduct("2", "Agua", bebidas, "Water");
        AddProduct("100", "Ensalada", entrantes);
        AddProduct("7", "Sopa", entrantes);

        // Entrantes (print group 1, id 2) and Bebidas (print group 1, id 3) come before Postres
        // (print group 2, id 1).
        Assert.Equal(new[] { "Entrantes", "Bebidas", "Postres" }, Service.LoadCategories().Select(a => a.CategoryName));
        var all = Service.GetProducts(false, -1, null, false);
        // Within a category, 7 precedes 100 and 9 precedes 10, so codes are not compared as plain
        // text.
        Assert.Equal(new[] { "7", "100", "2", "9", "10" }, all.Select(a => a.UserCode));
        Assert.Equal(new[] { "Entrantes", "Entrantes", "Bebidas", "Postres", "Postres" }, all.Select(a => a.CategoryName));
        Assert.All(all, a => Assert.Equal("", a.Picture));

        Assert.Equal(new[] { "9", "10" }, Service.GetProducts(false, postres, null, false).Select(a => a.UserCode));
        // Code or either name, contained or (searchWithPrix) at the start.
        Assert.Equal(new[] { "100", "10" }, Service.GetProducts(false, null, "10", false).Select(a => a.UserCode));
        // "ate" is found only inside the second name, "Water".
        Assert.Equal(new[] { "2" }, Service.GetProducts(false, null, "ate", false).Select(a => a.UserCode));
        Assert.Equal(new[] { "100", "9", "10" }, Service.GetProducts(false, null, "la", false).Select(a => a.UserCode));
        // "la" lies inside Ensalada, Natillas and Flan but starts none of them.
        Assert.Empty(Service.GetProducts(false, null, "la", true));
        Assert.Equal(new[] { "2" }, Service.GetProducts(false, null, "Wat", true).Select(a => a.UserCode));
        // Startup made the product codes unique.
        Assert.ThrowsAny<Exception>(() => AddProduct("9", "Otra", postres));
    }

    [Fact]
    public async Task Settling_adds_to_the_units_on_order_which_list_most_first()
    {
        AddProduct("1", "Café", null);
        AddProduct("2", "Té", null);
        AddProduct("3", "Agua", null);
        var ids = Service.GetProducts(false, null, null, false).ToDictionary(a => a.UserCode, a => a.ProductID);

        // Product 1 is counted twice, 2 + 2 = 4; product 3 gets nothing and is left out of the
        // listing.
        await Service.结账操作菜品数量(ids["1"], 2);
        await Service.结账操作菜品数量(ids["2"], 3);
        await Service.结账操作菜品数量(ids["1"], 2);

        var onOrder = Service.ProductUnitsOnOrder();
        Assert.Equal(new[] { "1", "2" }, onOrder.Select(a => a.UserCode));
        Assert.Equal(new double?[] { 4, 3 }, onOrder.Select(a => a.UnitsOnOrder));

        // A database error reaches the caller, who can wait for the update.
        Startup.fsql.Ado.ExecuteNonQuery("DROP TABLE Products");
        // With the table gone, the awaited call throws.
        await Assert.ThrowsAnyAsync<Exception>(() => Service.结账操作菜品数量(ids["3"], 1));
    }

    [Fact]
    public void Print_tasks_wait_until_they_get_a_code()
    {
        for (var i = 0; i < 4; i++) Service.AddTaskList(new TaskList());
        var tasks = Service.GetTaskList();
        // GetTop1TaskList gives the first of the four added tasks.
        Assert.Equal(tasks[0].ID, Service.GetTop1TaskList().ID);

        Assert.Equal(1, Service.UpdateTaskList(tasks[0].ID, "printed"));
        tasks[1].Code = "printed";
        Assert.Equal(1, Service.UpdateTaskList(tasks[1]));
        Assert.Equal(1, Service.EditTaskList(new TaskList { ID = tasks[2].ID, Code = "printed" }));
        // Setting the code by id, by the whole task, or through EditTaskList each takes a task off
        // the pending list, leaving only the fourth.
        Assert.Equal(new[] { tasks[3].ID }, Service.GetTaskList().Select(a => a.ID));

        Assert.Equal(1, Service.DeleteTaskList(tasks[3].ID));
        // Three coded tasks remain, yet the answer is null, so only tasks without a code count.
        Assert.Null(Service.GetTop1TaskList());
        Service.AddTaskList(new TaskList());
        // The three coded tasks and the new one make 4, so DeleteAllTaskList removes coded tasks
        // too.
        Assert.Equal(4, Service.DeleteAllTaskList());
        Assert.Empty(Service.GetTaskList());
    }
}
