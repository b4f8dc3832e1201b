using System.Text.Json;
using CylaLia.Client.Net.Actions;
using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.CTBusinessObject;
using CylaLia.Client.Net.Factory;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.Presenters;
using CylaLia.Client.Net.UI.AppDescription;
using CylaLia.Client.Net.UI.Workflows;
using CylaLia.Client.Net.Views;
using MauiHost;
using Splat;
using Xunit;

namespace Part001.Tests;

/// <summary>The GoodsReceipt workflow of the server stand-in, opened as its menu tile does.</summary>
public class WorkflowTests
{
    static WorkflowsService Service => Locator.Current.GetService<WorkflowsService>()!;

    static Host Open(string user = "alice", string password = "alice1")
    {
        // A fresh process has no workflow service (with the last test's page as its workspace).
        WorkflowsService.RemoveFromRootWorkItem();
        var host = Wms.Start();
        host.LogIn(user, password);
        return Tile(host);
    }

    /// <summary>Taps the menu's first tile, Goods receipt.</summary>
    static Host Tile(Host host)
    {
        host.Run("tap #3", "wait");
        return host;
    }

    /// <summary>Fills the first step and goes to the second (printer #5); its bottom bar is Back #6, Home #7, Save #8, Put away #9.</summary>
    static string ToLines(Host host, string qty) => host.Run("type #1 ACME", "tap #5", "type #1 IT-1", "type #2 " + qty, "wait");

    [Fact]
    public void Draws_the_steps_checks_required_fields_and_moves_next_back_root_and_quit()
    {
        using var host = Open();
        var screen = host.Screen();
        Assert.Contains("> Goods receipt", screen);
        Assert.Contains("#2 date dp = 2025-01-15", screen);
        Assert.Contains("Next\n#5", screen.Replace(" ", ""));
        Assert.Contains("Required fields are empty", host.Run("tap #5"));
        host.Run("tap OK", "type #1 ACME", "date #2 2025-02-01");
        screen = host.Run("tap #5", "wait");
        Assert.Contains("Item code", screen);
        Assert.Contains("ACME", screen);
        Assert.Equal("ACME", Wms.Field("Supplier"));
        Assert.Equal(new DateTime(2025, 2, 1), Wms.Field("DeliveryDate"));
        Assert.Contains("= \"ACME\"", host.Run("tap #6", "wait"));
        host.Run("tap #5", "wait");
        Assert.Equal(1, Service.Workflow!.CurrentStep);
        host.Run("tap #7", "wait");
        Assert.Equal(0, Service.Workflow!.CurrentStep);
        host.Run("tap #4", "wait");
        Assert.Null(Service.Workflow);
    }

    [Fact]
    public void Sends_the_entered_values_and_shows_what_the_server_returns()
    {
        using var host = Open();
        Assert.Contains("The quantity must be at least 1", ToLines(host, "0") + host.Run("tap #8", "wait"));
        host.Run("tap OK", "tap +", "tap +", "tap #8", "wait");
        Assert.Equal(2.0, Convert.ToDouble(Wms.Field("Qty")));
        Assert.Equal("IT-1", Wms.Field("ItemCode"));
        Assert.Equal("Saved", Wms.Field("Status"));
        var number = int.Parse((string)Wms.Field("DocNum")!);
        // Parameters resolved from the settings and the stack went along.
        Assert.Equal("GoodsReceipt", Wms.Field("Sequence"));
        Assert.NotNull(Wms.Field("Database"));
        // The print action's condition (a printer set) does not hold: it was not sent. With a
        // printer it is, and the step shows the server's answer: the next number and status.
        Assert.Contains("Document\n" + number + "\nStatus\nSaved", host.Screen());
        Assert.Contains("Document\n" + (number + 1) + "\nStatus\nPrinted", host.Run("type #5 P1", "tap #8", "wait"));
    }

    [Fact]
    public void A_question_is_denied_then_approved_by_the_responsible_user()
    {
        using var host = Open();
        ToLines(host, "150");
        Assert.Contains("above 100", host.Run("tap #8", "wait"));
        Assert.IsType<QuestionPage>(host.CurrentPage);
        host.Run("tap #2", "wait");
        Assert.Null(Wms.Field("DocNum"));
        host.Run("tap #8", "wait");
        // A second tap while the first is still under way does nothing: one login page, over the step.
        var question = (QuestionPage)host.CurrentPage!;
        question.ViewModel.ApproveCommand.Execute(null);
        question.ViewModel.ApproveCommand.Execute(null);
        host.Run("wait");
        Assert.Equal([typeof(MainPage), typeof(ConfirmationLoginPage)], host.Stack().TakeLast(2).Select(p => p.GetType()));
        Assert.Contains("= \"bob\"", host.Screen());
        host.Run("type #3 bob1", "tap #4", "wait");
        Assert.Equal("Saved", Wms.Field("Status"));
        Assert.Equal(150.0, Convert.ToDouble(Wms.Field("Qty")));
    }

    [Fact]
    public void An_option_is_picked_and_the_next_workflow_opens_over_the_first()
    {
        using var host = Open();
        ToLines(host, "3");
        Assert.Contains("Rack A-01", host.Run("tap #9", "wait"));
        Assert.Contains("B-02", host.Run("tap #2", "wait"));
        Assert.Equal("GoodsReceiptDone", Service.Workflow!.Uid);
        Assert.Equal("B-02", Wms.Field("Location"));
        Assert.Equal(["GoodsReceipt", "GoodsReceiptDone"], Locator.Current.GetService<WorkflowStack>()!.Select(w => w.Uid));
        host.Run("tap #1", "wait");
        Assert.Equal("GoodsReceipt", Service.Workflow!.Uid);
        Assert.Contains("Item code", host.Screen());
    }

    /// <summary>Parameter placeholders read the document, the parent and root workflows on the stack, and settings.</summary>
    [Fact]
    public void Action_parameters_are_filled_from_the_document_the_stack_and_settings()
    {
        using var host = Open();
        ToLines(host, "3");
        host.Run("tap #9", "wait", "tap #2", "wait");
        Assert.Equal("GoodsReceiptDone", Service.Workflow!.Uid);
        Assert.Equal("GoodsReceipt", PresenterTools.GetRootWorkflow(Service, 0).Uid);
        Assert.Equal("workflow:GoodsReceipt.object", PresenterTools.ProcessParameterSpecialString("workflow:[{Parent}].object"));
        ActionParameter Fill(string value)
        {
            var parameter = new ActionParameter { Name = "p", Type = "uri", Value = value };
            host.OnUiThread(() => { PresenterTools.ProcessActionParameters(null, new ActionDescription { Parameters = [parameter] }); return 0; });
            return parameter;
        }
        Assert.Equal("B-02", Fill("header.Location").Value);
        Assert.Contains("ACME", Fill("workflow:Root.object").Value);
        Assert.Equal(Wms.Url, Fill("settings.serverAddress").Value);
        Assert.Equal("plain", Fill("plain").Value);
        // Two jsonContent values merge into one content item, where a number with a point is a double.
        var merged = new ActionDescription { Parameters = [new() { Name = "Qty", Type = "jsonContent", Value = "1.5" }, new() { Name = "Code", Type = "jsonContent", Value = "IT-1" }] };
        host.OnUiThread(() => { PresenterTools.ProcessActionParameters(null, merged); return 0; });
        var item = JsonSerializer.Deserialize<BusinessItemPlaceholder>(merged.Parameters.Single(p => p.Type == "content").Value)!.BusinessItems.Single();
        Assert.Equal(PropertyDataType.BODouble, item.Header.Single(p => p.Name == "Qty").DataType);
    }

    [Fact]
    public void Telemetry_proxies_the_presenter_and_writes_its_spans_to_the_trace_log()
    {
        WorkflowsService.RemoveFromRootWorkItem();
        using var host = Wms.Start();
        var manager = typeof(ServerConnection).Assembly.GetType("CylaLia.Client.Net.Logs.CTLogManager")!;
        var folder = (string)manager.GetProperty("LogsFolder")!.GetValue(manager.GetProperty("Manager")!.GetValue(null))!;
        var log = Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd") + "_trace.log");
        var before = File.Exists(log) ? File.ReadAllText(log).Length : 0;
        // The server names an endpoint, so the General settings box can be ticked; it takes effect at the next login.
        host.LogIn("alice", "alice1");
        host.Run("tap #5", "wait", "check #12", "tap #19", "wait");
        host.Dispose();
        using var again = Wms.Start(data: FileSystem.AppDataDirectory);
        try
        {
            again.LogIn("alice", "alice1");
            // A presenter an earlier run left registered is reused: cancel the workflow (#4) first.
            Tile(again).Run("tap #4", "wait");
            Tile(again);
            var presenter = Locator.Current.GetService<WorkflowPresenter>("presenter:GoodsReceipt")!;
            Assert.NotEqual(typeof(WorkflowPresenter), presenter.GetType());
            // The exporter is batched (every 5 s), then NLog writes asynchronously.
            for (var i = 0; i < 40 && !(File.Exists(log) && File.ReadAllText(log)[before..].Contains("GetCurrentView")); i++)
            {
                Thread.Sleep(250);
                NLog.LogManager.Flush();
            }
            Assert.Contains("GetCurrentView", File.ReadAllText(log)[before..]);
        }
        finally
        {
            Preferences.Set("EnableTelemetry", false);
        }
    }

    [Theory]
    [InlineData("", "true,true", false)]
    [InlineData("AND", "true,false", true)]
    [InlineData("OR", "true,true", true)]
    [InlineData("OR", "false,true", false)]
    public void Condition_compares_the_empty_state_of_fields(string compareType, string expected, bool applies)
    {
        var bi = new BusinessItem();
        bi.Header.Add(new BusinessProperty { Name = "Supplier", DataType = CylaLia.Client.Net.CTBusinessObject.PropertyDataType.BOString, Value = "ACME" });
        bi.Header.Add(new BusinessProperty { Name = "Printer", DataType = CylaLia.Client.Net.CTBusinessObject.PropertyDataType.BOString, Value = "" });
        var action = new ActionDescription { Condition = new CylaLia.Client.Net.UI.Workflows.Condition { Field = "Supplier,Printer", Value = expected, Empty = true, CompareType = compareType } };
        Assert.Equal(applies, ConditionAction.ToDoLoad(bi, action));
    }
}
