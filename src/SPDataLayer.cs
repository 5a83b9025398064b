/*
 * Wraps SharePoint client object model reads and outbound SMS and email notifications, and records
 * outcomes through EventLogHandler. Each SharePoint method opens its own ClientContext for the
 * given site address, queues loads, and runs one ExecuteQuery round trip before copying the
 * results out. SendSMS sends an HTTP GET to a gateway and reports success as a bool. SendEmail
 * hands the message to an asynchronous SMTP send whose result only reaches smtp_SendCompleted,
 * which logs it and disposes the message and client. Failures in most of the site and list lookups
 * come back as false, null or empty results rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;

using Microsoft.SharePoint.Client;

public partial class SPDataLayer
{
    public ListItemCollection GetListItems(Uri SiteAddress, string ListName)
    {
        CamlQuery Query = new CamlQuery();
        // An empty View element carries no Where clause, so the list's items are fetched
        // unfiltered.
        Query.ViewXml = @"<View/>";

        return GetListItems(SiteAddress, ListName, Query);
    }

    public ListItemCollection GetListItems(Uri SiteAddress, string ListName, CamlQuery Query)
    {
        using (ClientContext currentContext = new ClientContext(SiteAddress))
        {
            List List = currentContext.Web.Lists.GetByTitle(ListName);
            ListItemCollection Items = List.GetItems(Query);
            // Load only queues the request; the collection is filled when ExecuteQuery sends the
            // batch to the server, so both must run before the items are returned.
            currentContext.Load(Items);
            currentContext.ExecuteQuery();
            return Items;
        }
    }

    #region Email and SMS services

    public bool SendSMS(string SMSServerIP, string SMSServerPort, string PhoneNumber, string Message)
    {
        try
        {
            UriBuilder builder = new UriBuilder();
            builder.Host = SMSServerIP;
            // Convert.ToInt32 throws on a non-numeric port string, and the catch below turns that
            // into a logged warning and a false result.
            builder.Port = Convert.ToInt32(SMSServerPort);

            // The %2B prefix is an encoded plus sign placed before the number. PhoneNumber and
            // Message are escaped, so an ampersand or equals sign in the text stays in its parameter.
            builder.Query = "PhoneNumber=%2B" + Uri.EscapeDataString(PhoneNumber) + "&Text=" + Uri.EscapeDataString(Message);

            System.Net.WebRequest req = System.Net.WebRequest.Create(new Uri(builder.ToString()));
            // GetResponse throws a WebException for protocol error statuses such as 404 or 500, so
            // those reach the catch block rather than the StatusCode check.
            using (System.Net.HttpWebResponse resp = (System.Net.HttpWebResponse)req.GetResponse())
            {
                // The status description is logged for every response that arrives, whether or not
                // it is 200.
                EventLogHandler.WriteMessageToLog(resp.StatusDescription);
                if (resp.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    return false;
                }
            }
        }
        catch (Exception ex)
        {
            EventLogHandler.WriteMessageToLog("Something went wrong while sending SMS to " + PhoneNumber + Environment.NewLine + ex.Message, System.Diagnostics.EventLogEntryType.Warning);
            return false;
        }

        // Reached only when the gateway answered with exactly 200 OK.
        return true;
    }

    public void SendEmail(string SMTPHostIP, string SMTPHostPort, string FromAddress, string ToAddress, string Subject, string Message)
    {
        MailMessage mail = new MailMessage();

        // This method has no catch, so a malformed recipient or sender address throws straight to
        // the caller before anything is queued.
        mail.To.Add(ToAddress);

        mail.Subject = Subject;
        mail.From = new MailAddress(FromAddress);
        mail.Body = Message;
        SmtpClient smtp = new SmtpClient(SMTPHostIP);
        smtp.Port = Convert.ToInt32(SMTPHostPort);
        // The SMTP server sees the identity of the running process, not a stored user name and
        // password.
        smtp.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
        smtp.SendCompleted += new SendCompletedEventHandler(smtp_SendCompleted);
        // SendAsync returns right away; a delivery failure only reaches the SendCompleted handler,
        // and the log line below records queuing, not delivery.
        // The message is passed as the user token so the completion handler can name the
        // recipients it was sent to.
        smtp.SendAsync(mail, mail);

        EventLogHandler.WriteMessageToLog("Message to be sent is queued for " + mail.To + " address.");
    }

    void smtp_SendCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
    {
        // UserState is the MailMessage passed as the token to SendAsync.
        MailMessage mail = e.UserState as MailMessage;
        if (e.Error != null)
            EventLogHandler.WriteMessageToLog("Message send failed for " + mail.To + " address." + Environment.NewLine + e.Error.Message, System.Diagnostics.EventLogEntryType.Warning);
        else
            EventLogHandler.WriteMessageToLog("Message send completed for " + mail.To + " address.");
        // The message and client are disposed here, after completion, because the asynchronous
        // send still uses them after SendEmail has returned.
        mail.Dispose();
        ((SmtpClient)sender).Dispose();
    }
    #endregion
    
    #region Methods, Sites and Lists

    /// <summary>
    /// This method verifies whether the site exists or not.
    /// </summary>
    public bool DoesSiteExists(Uri SiteAddress)
    {
        ClientContext currentContext;
        // Building the context and querying the site sit in separate try blocks so each failure
        // writes its own error entry.
        try
        {
            currentContext = new ClientContext(SiteAddress);
        }
        catch (Exception)
        {
            EventLogHandler.WriteMessageToLog("Unable to get the client context. Please check ...", System.Diagnostics.EventLogEntryType.Error);
            return false;
        }
        try
        {
            Web Site = currentContext.Web;
            currentContext.Load(Site);
            // A site that is missing or unreachable surfaces here as an exception from the server
            // round trip.
            currentContext.ExecuteQuery();
        }
        catch (Exception)
        {
            EventLogHandler.WriteMessageToLog("Unable to get the site: " + SiteAddress + " Please check ...", System.Diagnostics.EventLogEntryType.Error);
            return false;
        }

        currentContext.Dispose();
        return true;
    }

    public List<List> GetLists(Uri SiteAddress)
    {
        List<List> ListCollection = new List<List>();
        using (ClientContext currentContext = new ClientContext(SiteAddress))
        {
            try
            {
                Web Site = currentContext.Web;
                // LoadQuery fills a separate enumerable after ExecuteQuery rather than populating
                // Site.Lists itself.
                IEnumerable<List> Lists = currentContext.LoadQuery(Site.Lists);
                currentContext.ExecuteQuery();
                foreach (List List in Lists)
                {
                    ListCollection.Add(List);
                }
            }
            catch (Exception)
            {
                // Null tells the caller the query failed; an empty list would instead mean it
                // succeeded with no lists.
                ListCollection = null;
            }
        }
        return ListCollection;
    }

    public List<Field> GetListColumns(Uri SiteAddress, string ListTitle)
    {
        List<Field> FieldsList = new List<Field>();

        using (ClientContext currentContext = new ClientContext(SiteAddress))
        {
            Web Site = currentContext.Web;
            List List = Site.Lists.GetByTitle(ListTitle);
            IEnumerable<Field> Fields = currentContext.LoadQuery(List.Fields);
            // There is no try here, so an unknown list title makes ExecuteQuery throw to the
            // caller, unlike GetLists.
            currentContext.ExecuteQuery();

            foreach (Field field in Fields)
            {
                FieldsList.Add(field);
            }
        }
        return FieldsList;
    }


    public List<Form> GetListForms(Uri SiteAddress, string ListTitle)
    {
        List<Form> FormsList = new List<Form>();

        using (ClientContext currentContext = new ClientContext(SiteAddress))
        {
            Web Site = currentContext.Web;
            List List = Site.Lists.GetByTitle(ListTitle);
            IEnumerable<Form> Forms = currentContext.LoadQuery(List.Forms);
            // Errors are swallowed, so an empty result can mean either a list with no forms or a
            // failed query.
            try
            {
                currentContext.ExecuteQuery();

                foreach (Form form in Forms)
                {
                    FormsList.Add(form);
                }  
            }
            catch (Exception)
            {
            }
        }
        return FormsList;
    }
    #endregion
}
