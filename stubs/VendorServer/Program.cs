// Stand-in for the vendor's server, written for this project from its callers: the update server
// at UpgradeURL (Utility.GetVersion, AutoUpdater.Start) and the contact script at ContactURL
// (SendEmailDlg.Contact). It listens on this machine only and is started from this folder.
using System;
using System.IO;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

var app = WebApplication.Create(args);
string published = Path.Combine(app.Environment.ContentRootPath, "update.xml");
string received = Directory.CreateDirectory(Path.Combine(app.Environment.ContentRootPath, "received")).FullName;

// The published update description (update.xml here), or with ?getVersion=true only its version.
app.MapGet("/InventoryPlus/update.xml", (HttpRequest request) =>
    request.Query["getVersion"] == "true"
        ? Results.Text(XDocument.Load(published).Root.Element("version").Value.Trim())
        : Results.File(published, "text/xml"));

// Contact() uploads the message (count=0), then the zip with sender and subject (count=1), each
// as a form file. Each is kept in received\ and listed in received\uploads.txt; the reply is the
// text Contact() looks for.
app.MapPost("/softwares/InventoryPlus/ConnectInevntoryPlus.php", async (HttpRequest request) =>
{
    IFormFile file = (await request.ReadFormAsync()).Files[0];
    string name = DateTime.Now.ToString("yyyyMMdd-HHmmss-fff-") + Path.GetFileName(file.FileName);
    using (var stream = File.Create(Path.Combine(received, name)))
        await file.CopyToAsync(stream);
    File.AppendAllText(Path.Combine(received, "uploads.txt"), string.Format("{0}\tcount={1}\tfrom={2}\tsubject={3}{4}",
        name, request.Query["count"], request.Query["from"], request.Query["subject"], Environment.NewLine));
    return "File Sent Successfully.";
});

app.Run("http://localhost:5080");
