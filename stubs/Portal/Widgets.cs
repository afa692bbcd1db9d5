// Stand-in for the web portal: the widget (service) endpoints, keeping each user's widgets in
// memory. Names and values go out HTML-encoded, as the editor decodes them (HtmlSanitizer.DecodeText).
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace Portal
{
    internal sealed class Widgets
    {
        private sealed class Widget
        {
            public string Id;
            public string Type;
            public string Name;
            public readonly List<KeyValuePair<string, string>> Values = new List<KeyValuePair<string, string>>();
        }

        /// <summary>The widget types with their forms: (id, label, type, reque) per field.</summary>
        private static readonly Dictionary<string, XElement> Forms = new Dictionary<string, XElement>
            {
                { "picture", new XElement("struct",
                    Field("image_url", "Image", "file", true),
                    Field("editor_caption", "Caption (html)", "textarea", false)) },
                { "text", new XElement("struct",
                    Field("editor_text", "Text (html)", "textarea", true),
                    new XElement("list", new XAttribute("id", "links"),
                        new XElement("struct", Field("link", "Link", "string", false)))) }
            };

        private static readonly string[][] Types =
            {
                new[] { "picture", "Picture", "An image with a caption" },
                new[] { "text", "Text", "Text with links" }
            };

        private readonly Dictionary<string, List<Widget>> _widgets = new Dictionary<string, List<Widget>>();
        private int _lastId;

        /// <summary>
        /// The answer to a request on a widget endpoint; null for an unknown path. An empty answer
        /// is the portal's failure.
        /// </summary>
        public string Handle(string path, string body, string user)
        {
            if (!path.StartsWith("/services/") || !path.EndsWith("_xml.php"))
                return null;
            if (user == null)
                return "<response><error>NOT_LOGGED_IN</error></response>";

            XElement request = XElement.Parse(body).Element("struct");
            string id = Var(request, "id");
            List<Widget> widgets;
            if (!_widgets.TryGetValue(user, out widgets))
                _widgets[user] = widgets = new List<Widget>();
            Widget widget = widgets.FirstOrDefault(w => w.Id == id);

            switch ((string)request.Attribute("id"))
            {
                case "get_service_types":
                    return Answer(new XElement("list", Types.Select(t => new XElement("struct",
                        VarElement("type", t[0]), VarElement("name", t[1]), VarElement("access", "all"),
                        VarElement("script", ""), VarElement("about", t[2]),
                        VarElement("creation_notes", ""), VarElement("editing_notes", "")))));
                case "get_services":
                    return Answer(new XElement("list", widgets.Select(w => new XElement("struct",
                        VarElement("id", w.Id), VarElement("name", WebUtility.HtmlEncode(w.Name)), VarElement("type", w.Type)))));
                case "delete_service":
                    if (widget == null)
                        return string.Empty;
                    widgets.Remove(widget);
                    return Answer(VarElement("result", "OK"));
                case "get_service_form_create":
                    return Forms.ContainsKey(Var(request, "type")) ? Answer(Form(Var(request, "type"), null)) : string.Empty;
                case "get_service_form_edit":
                    return widget == null ? Answer() : Answer(Form(widget.Type, widget));
                case "create_service":
                    if (!Forms.ContainsKey(Var(request, "type")))
                        return string.Empty;
                    widget = new Widget { Id = (++_lastId).ToString(), Type = Var(request, "type") };
                    Fill(widget, request);
                    widgets.Add(widget);
                    return Answer(VarElement("id", widget.Id));
                case "edit_service":
                    if (widget == null)
                        return Answer(VarElement("result", "ERROR"));
                    Fill(widget, request);
                    return Answer(VarElement("result", "OK"));
            }
            return string.Empty;
        }

        private static XElement Field(string id, string label, string type, bool reque)
        {
            return new XElement("var", new XAttribute("id", id), new XAttribute("label", label),
                new XAttribute("type", type), new XAttribute("reque", reque ? "1" : "0"));
        }

        private static XElement VarElement(string id, string value)
        {
            return new XElement("var", new XAttribute("id", id), value);
        }

        private static string Var(XElement structure, string id)
        {
            XElement var = structure.Elements("var").FirstOrDefault(v => (string)v.Attribute("id") == id);
            return var == null ? string.Empty : var.Value;
        }

        private static string Answer(params object[] content)
        {
            return new XElement("response", content).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// The type's form; for a widget its values fill the fields, one list entry per value.
        /// </summary>
        private static XElement Form(string type, Widget widget)
        {
            var form = new XElement(Forms[type]);
            form.SetAttributeValue("id", "service_form");
            if (widget == null)
                return form;

            foreach (XElement field in form.Elements("var"))
                field.Value = WebUtility.HtmlEncode(widget.Values.FirstOrDefault(v => v.Key == (string)field.Attribute("id")).Value ?? string.Empty);
            foreach (XElement list in form.Elements("list"))
            {
                XElement template = list.Elements("struct").First();
                string fieldId = (string)template.Element("var").Attribute("id");
                var entries = widget.Values.Where(v => v.Key == fieldId).Select(v =>
                    {
                        var entry = new XElement(template);
                        entry.Element("var").Value = WebUtility.HtmlEncode(v.Value);
                        return entry;
                    }).ToList();
                if (entries.Count > 0)
                    list.ReplaceNodes(entries);
            }
            return form;
        }

        private static void Fill(Widget widget, XElement request)
        {
            widget.Name = Var(request, "name");
            widget.Values.Clear();
            foreach (XElement var in request.Descendants("var"))
            {
                string id = (string)var.Attribute("id");
                if (id != "id" && id != "type" && id != "name" && id != "directory")
                    widget.Values.Add(new KeyValuePair<string, string>(id, var.Value));
            }
        }
    }
}
