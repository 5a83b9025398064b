/*
 * Tests SPDataLayer against a demo site file, a missing site file, a local HTTP listener and a
 * local SMTP server, and tests the EventLogHandler helpers. Most tests check what was written to
 * the Windows Application event log. Parallel runs are turned off for the assembly because several
 * tests read the newest log entries. SendEmailAndWait polls the log because the e-mail outcome is
 * logged after the call returns.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using netDumbster.smtp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SPDataLayerTests
{
    /// <summary>
    /// The demo site is an XML file next to the test assembly, which the stub ClientContext loads.
    /// </summary>
    internal static readonly Uri DemoSite = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "demo-site.xml"));
    /// <summary>
    /// A file name that the tests expect not to exist, so reading it fails.
    /// </summary>
    static readonly Uri NoSite = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "no-such-site.xml"));
    readonly SPDataLayer DataLayer = new SPDataLayer();

    static EventLogEntry[] Entries()
    {
        // If there is no Application log, this gives an empty array rather than throwing.
        return EventLog.Exists("Application") ? new EventLog("Application").Entries.Cast<EventLogEntry>().ToArray() : new EventLogEntry[0];
    }

    static int FreePort()
    {
        // Binding port 0 makes the system pick an unused loopback port, which is read back and
        // released for the caller to bind.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Fact]
    public void GetListsGivesTitlesAndIdsOrNullForAMissingSite()
    {
        var lists = DataLayer.GetLists(DemoSite);
        Assert.Equal(new[] { "Messages", "Documents" }, lists.Select(l => l.Title));
        Assert.Equal(new Guid("1c7e8b1f-9b46-4d2d-8e1a-5f6a7b8c9d22"), lists[1].Id);
        Assert.Null(DataLayer.GetLists(NoSite));
    }

    [Fact]
    public void GetListColumnsGivesFieldsAndThrowsForAnUnknownList()
    {
        var field = DataLayer.GetListColumns(DemoSite, "Messages")[1];
        // Joining three properties checks all of them in one assertion, with index 1 being the
        // second field of Messages.
        Assert.Equal("Phone Number PhoneNumber 3f1c2b4d-6e5a-4f7b-8c9d-0a1b2c3d4e5f", field.Title + " " + field.InternalName + " " + field.Id);
        Assert.ThrowsAny<Exception>(() => DataLayer.GetListColumns(DemoSite, "Nothing"));
    }

    [Fact]
    public void GetListFormsGivesFormsAndNoneForAnUnknownList()
    {
        var form = DataLayer.GetListForms(DemoSite, "Messages")[2];
        Assert.Equal("/Lists/Messages/DispForm.aspx 7e0c9b5a-4d3f-4a8b-9c2e-3f4a5b6c7d8e", form.ServerRelativeUrl + " " + form.Id);
        // Unlike GetListColumns, an unknown list gives an empty result here, not an exception.
        Assert.Empty(DataLayer.GetListForms(DemoSite, "Nothing"));
    }

    [Fact]
    public void GetListItemsGivesEveryItem()
    {
        Assert.Equal(new[] { "1 Welcome", "2 Meeting at noon" }, DataLayer.GetListItems(DemoSite, "Messages").Select(i => i.Id + " " + i["Title"]));
    }

    [Fact]
    public void DoesSiteExistsReadsTheSite()
    {
        Assert.True(DataLayer.DoesSiteExists(DemoSite));
        Assert.False(DataLayer.DoesSiteExists(NoSite));
        // The failed check for NoSite must have written the newest log entry, which is why it is
        // read with Last().
        var entry = Entries().Last();
        Assert.StartsWith("Unable to get the site: " + NoSite, entry.Message);
        Assert.Equal(EventLogEntryType.Error, entry.EntryType);
    }

    [Fact]
    public void EventLogHandlerWritesEachKindOfEntry()
    {
        EventLogHandler.WriteMessageToLog("information");
        EventLogHandler.WriteMessageToLog("error", EventLogEntryType.Error);
        EventLogHandler.WriteWarningToLog("warning");
        EventLogHandler.WriteWarningToLog("warning 7", 7);
        var entries = Entries().Reverse().Take(4).Reverse().ToArray();
        // The plain warning overload logs event id 12000, while the other calls log 0 unless given
        // an id.
        Assert.Equal(new[] { "information Information 0", "error Error 0", "warning Warning 12000", "warning 7 Warning 7" }, entries.Select(e => e.Message + " " + e.EntryType + " " + e.InstanceId));
        Assert.All(entries, e => Assert.Equal("Garnevo - Jallatia Send Messages", e.Source));
    }

    [Fact]
    public async Task SendSMSSendsTheWholeTextToTheGateway()
    {
        int port = FreePort();
        using (HttpListener listener = new HttpListener())
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // Each response must be closed, or the third send waits for a pooled connection.
            for (int i = 0; i < 3; i++)
            {
                // SendSMS blocks until the gateway answers, so it runs on a worker while the test
                // plays the gateway.
                Task<bool> sent = Task.Run(() => DataLayer.SendSMS("127.0.0.1", port.ToString(), "385911234567", "Tom & Jerry = {friends}"));
                Task<HttpListenerContext> request = listener.GetContextAsync();
                // The test fails after ten seconds, instead of hanging, if no request arrives.
                Assert.Same(request, await Task.WhenAny(request, Task.Delay(10000)));
                HttpListenerContext context = await request;
                // A plus sign is put before the number, and the text with &, = and braces must
                // arrive unchanged after decoding.
                Assert.Equal("+385911234567", context.Request.QueryString["PhoneNumber"]);
                Assert.Equal("Tom & Jerry = {friends}", context.Request.QueryString["Text"]);
                // SendSMS logs this status description on success, which is checked after the
                // loop.
                context.Response.StatusDescription = "Queued by the gateway";
                context.Response.Close();
                Assert.True(await sent);
            }
        }
        Assert.Equal("Queued by the gateway", Entries().Last().Message);

        // A non-numeric port makes the send fail, so it returns false and logs a warning.
        Assert.False(DataLayer.SendSMS("127.0.0.1", "abc", "385911234567", "Hello"));
        var warning = Entries().Last();
        Assert.StartsWith("Something went wrong while sending SMS to 385911234567", warning.Message);
        Assert.Equal(EventLogEntryType.Warning, warning.EntryType);
    }

    static EventLogEntry[] SendEmailAndWait(int port, string done)
    {
        int before = Entries().Length;
        new SPDataLayer().SendEmail("127.0.0.1", port.ToString(), "from@example.org", "a@example.org,b@example.org", "Subject", "Body");
        // Polls up to 100 times at 100 ms, about ten seconds, until a new entry contains the
        // awaited word.
        for (int i = 0; i < 100 && !Entries().Skip(before).Any(e => e.Message.Contains(done)); i++)
            Thread.Sleep(100);
        return Entries().Skip(before).ToArray();
    }

    [Fact]
    public void SendEmailDeliversAndLogsTheOutcome()
    {
        using (SimpleSmtpServer server = SimpleSmtpServer.Start(FreePort()))
        {
            var entries = SendEmailAndWait(server.Configuration.Port, "completed");
            SmtpMessage mail = server.ReceivedEmail.Single();
            // The comma-separated recipients become two To addresses.
            Assert.Equal(new[] { "a@example.org", "b@example.org" }, mail.ToAddresses.Select(a => a.Address));
            Assert.Equal("Subject", mail.Subject);
            Assert.Equal("Body", mail.MessageParts[0].BodyData.Trim());
            // Exactly two entries are expected: queued, then completed, with the addresses joined
            // by a comma and a space.
            Assert.Equal(new[] { "Message to be sent is queued for a@example.org, b@example.org address.", "Message send completed for a@example.org, b@example.org address." }, entries.Select(e => e.Message));
        }

        // No server listens on a fresh free port, so delivery fails and the wait looks for
        // "failed".
        var unsent = SendEmailAndWait(FreePort(), "failed");
        Assert.DoesNotContain(unsent, e => e.Message.Contains("completed"));
        // A quick failure can be logged before the queued line.
        var failed = unsent.Single(e => e.EntryType == EventLogEntryType.Warning);
        Assert.StartsWith("Message send failed for a@example.org, b@example.org address.", failed.Message);
    }
}
