// The example's host: it does the CMS's part and no more. It puts a few pages into the page
// stand-in's DataFactory, as the host's content, and serves one request for a page of this folder
// through ASP.NET's ApplicationHost with a SimpleWorkerRequest.
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using EPiServer;
using EPiServer.Core;

public class Host : MarshalByRefObject
{
    public static void Main(string[] args)
    {
        string site = Path.GetDirectoryName(Path.GetDirectoryName(typeof(Host).Assembly.Location));
        Console.Write(Serve(site, args[0], args.Length > 1 ? args[1] : string.Empty));
    }

    /// <summary>
    /// Serves the page with the query string in an application over the site folder, the
    /// example folder whose bin/ holds this host, and gives what the page wrote.
    /// </summary>
    public static string Serve(string site, string page, string query)
    {
        Host host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", site);
        return host.Process(page, query);
    }

    public string Process(string page, string query)
    {
        PutPage(1, null, "Welcome", "Start of the example site");
        PutPage(2, 1, "News", "What happened this week");
        PutPage(3, 1, "Events", "What is coming up");
        PutPage(4, 3, "Concert", "Music in the park");
        PutPage(5, 3, "Market", "Food and crafts on the square");

        StringWriter output = new StringWriter();
        HttpRuntime.ProcessRequest(new SimpleWorkerRequest(page, query, output));
        return output.ToString();
    }

    private static void PutPage(int id, int? parentId, string name, string mainBody)
    {
        PageData page = new PageData();
        page.PageLink = new PageReference(id);
        page.ParentLink = parentId.HasValue ? new PageReference(parentId.Value) : null;
        page.PageName = name;
        page["MainBody"] = mainBody;
        DataFactory.Instance.Save(page);
    }
}
