/*
 * Runs the portal stub on a loopback port for each test class and talks to it as the editor's
 * ServerInteractionModule and ServiceApi do. SignIn posts register and login forms whose fields
 * are encoded by EncodeRequest under the client secret, read by reflection, and keeps the session
 * cookies. The first test decodes each answer's first line with the server secret and checks that
 * the rest does not pass ChekSignature. The widget test puts the session cookies into the module's
 * private cookie field, reads a form, creates a widget by a raw post and reads it back through the
 * module.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using VideoEditor.ServerInteraction;
using VideoEditor.UI.Service;
using Xunit;

/// <summary>Starts stubs/Portal on a free loopback port for the tests of one class.</summary>
public sealed class PortalFixture : IDisposable
{
    public readonly Portal.PortalServer Server;

    public PortalFixture()
    {
        // Binding port 0 makes the system choose a free port; the probe is stopped so the portal
        // can bind that same port next.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Server = new Portal.PortalServer(port);
        Server.Start();
    }

    public void Dispose()
    {
        Server.Stop();
    }
}

/// <summary>
/// UserAuthentication, RegisterUser, CreateService, EditService and DeleteService name WPF types
/// (App, MessageBox) and cannot run under Mono: the sign-in test sends their requests as they do
/// and hands the answer to the code's own check; the widget test starts behind the login.
/// </summary>
public class PortalTests : IClassFixture<PortalFixture>
{
    private static ServerInteractionModule Module
    {
        get { return ServerInteractionModule.Instance; }
    }

    private readonly string _portal;

    public PortalTests(PortalFixture fixture)
    {
        _portal = fixture.Server.Address;
    }

    private static string Secret(string name)
    {
        // GetRawConstantValue works only on const fields, so this throws if the named field stops
        // being a constant.
        return (string)typeof(ServerInteractionModule).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();
    }

    private string Post(string path, string body, CookieContainer cookies)
    {
        // The cookie container receives any cookies the portal sets and sends them on later posts;
        // a failing HTTP status makes GetResponse throw.
        var req = (HttpWebRequest)WebRequest.Create(_portal + path);
        req.Method = "POST";
        req.CookieContainer = cookies;
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        using (Stream s = req.GetRequestStream())
            s.Write(bytes, 0, bytes.Length);
        using (WebResponse resp = req.GetResponse())
        using (var reader = new StreamReader(resp.GetResponseStream()))
            return reader.ReadToEnd();
    }

    /// <summary>Registers an account and signs in as UserAuthentication does; returns the session.</summary>
    private CookieContainer SignIn(string mail, out string registerAnswer, out string loginAnswer)
    {
        string pwd = Secret("pwdclient");
        var cookies = new CookieContainer();
        // Registration sends the plain password, while login sends its MD5 hash string; the magic
        // number is echoed back in each answer, which the first test checks.
        registerAnswer = Post("/user_control/user_register.php", string.Format("user_mail={0}&user_password={1}&magic_number={2}",
            Module.EncodeRequest(mail, pwd), Module.EncodeRequest("secret", pwd), Module.EncodeRequest("00042", pwd)), cookies);
        loginAnswer = Post("/user_control/user_login.php", string.Format("user_mail={0}&user_password={1}&magic_number={2}",
            Module.EncodeRequest(mail, pwd), Module.EncodeRequest(Module.GetMD5HashString("secret"), pwd), Module.EncodeRequest("00042", pwd)), cookies);
        return cookies;
    }

    [Fact]
    public void SignInAndRegisterAnswersFailTheSignatureCheck()
    {
        string register, login;
        SignIn("sign@in.test", out register, out login);

        foreach (string answer in new[] { register, login })
        {
            // Every answer must hold a newline: IndexOf gives -1 otherwise and Substring throws.
            int end = answer.IndexOf("\n");
            string firstLine = answer.Substring(0, end);
            string decoded = Module.DecodeResponse(firstLine, Secret("pwdserver"));
            Assert.Contains("<var id=\"result\">0</var><var id=\"magic_number\">00042</var>", decoded);
            // The signature part starts two characters after the newline, skipping the newline and
            // the one character after it.
            Assert.False(Module.ChekSignature(answer.Substring(end + 2), firstLine));
        }
    }

    [Fact]
    public void WidgetsBehindTheLogin()
    {
        string register, login;
        CookieContainer cookies = SignIn("widgets@in.test", out register, out login);
        // Checked before the module is given this session, so the types request is refused and
        // gives null.
        Assert.Null(Module.GetServicesTypesList(_portal));
        // Gives the module this session's cookies through its private cookie field, so its later
        // requests pass the login.
        typeof(ServerInteractionModule).GetField("cookie", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(Module, cookies.GetCookies(new Uri(_portal)));

        ServiceFormData form = ServiceApi.Instance.GetService(_portal, "text");
        // The stub's text form holds a required textarea field and then a links list whose
        // template entry must point back to the list.
        var text = (ServiceFormVarItem)form.FormList[0];
        var links = (ServiceFormListItem)form.FormList[1];
        Assert.True(text.Reque);
        Assert.Equal(FieldAreaType.TextArea, text.AreaType);
        Assert.Same(links, ((ServiceFormVarItem)links.VarList[0]).ParentList);

        // editor_text arrives as CDATA holding markup with an entity; the stub stores it as is and
        // HTML-encodes it into the edit form, and the assertion below expects DecodeText to give
        // it back unchanged.
        Post("/services/create_service_xml.php", "<request><struct id=\"create_service\"><var id=\"type\">text</var>" +
            "<var id=\"name\">News</var><var id=\"editor_text\"><![CDATA[<p>a &amp; b</p>]]></var></struct></request>", cookies);
        var types = Module.GetServicesTypesList(_portal);
        Assert.True(Module.GetServicesList(_portal, types));
        Service news = types["text"].Services.Single();
        Assert.Equal("News", news.Name);

        ServiceFormData edit = ServiceApi.Instance.GetEditServiceForm(_portal, news);
        Assert.Equal("<p>a &amp; b</p>", HtmlSanitizer.DecodeText(((ServiceFormVarItem)edit.FormList[0]).VaribleValue, false));
        // The stub answers an unknown widget id with an empty response element, which
        // GetEditServiceForm turns into null.
        Assert.Null(ServiceApi.Instance.GetEditServiceForm(_portal, new Service { Id = "999", ServiceType = types["text"] }));
    }
}
