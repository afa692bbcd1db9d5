/*
 * Cleans HTML by a tag and attribute whitelist. Sanitize parses the input and turns widgets that
 * contain an iframe into text holding the iframe's encoded src. It then walks the tree renaming
 * tags, converting font-size styles and marking unlisted tags. Next it serializes, strips the
 * marked tags while keeping their children, applies plain-text replacements, parses again and
 * drops script URLs. DeletableNodesXpath is static and shared by all calls, and Sanitize also
 * edits the static HtmlNode.ElementsFlags table, which affects every later parse in the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;

namespace VideoEditor.UI.Service
{
	public class HtmlSanitizer
	{
        /// <summary>
        /// Keys are lowercase tag names; a null list, as for html, keeps the tag but strips all its
        /// attributes. Tags not listed are unwrapped.
        /// </summary>
        public static IDictionary<string, string[]> Whitelist = new Dictionary<string, string[]>
        {
            { "html", null },
            { "body", new[] { "lang", "background", "topmargin", "leftmargin"} },
            { "a", new[] { "lang", "href", "target", "name", "title" } },
            { "b", new[] { "lang" } },
            { "br", new[] { "lang" } },
            { "font", new[] { "lang", "color", "face", "size"} },
            { "i", new[] { "lang" } },
            { "p", new[] { "lang", "align" } },
            { "u", new[] { "lang" } },
            { "img", new[] { "lang", "src", "alt", "width", "height", "hspace", "vspace"} },
            { "table", new[] { "lang", "width", "height", "cellpadding", "cellspacing", "border", "bordercolor", "bgcolor" } },
            { "tbody", new[] { "lang", "width", "height", "cellpadding", "cellspacing", "border", "bordercolor", "bgcolor" } },
            { "tr", new[] { "lang", "bgcolor", "align", "valign", "bgcolor"} },
            { "td", new[] { "lang", "width", "height", "background", "bgcolor", "align", "valign"} },
            { "th", new[] { "lang", "width", "height", "background", "bgcolor", "align", "valign"} },
            { "ol", new[] { "lang" } },
            { "ul", new[] { "lang" } },
            { "li", new[] { "lang" } },
            { "form", new[] { "lang", "action", "method" } },
            { "input", new[] { "lang", "type", "name", "value", "checked", "size" } },
            { "textarea", new[] { "lang", "cols","rows","name", "disabled"} },
            { "select", new[] { "lang", "name", "size" } },
            { "option", new[] { "lang", "selected", "value" } },
            { "subtitles", new[] { "lang" } },
            { "subtitle", new[] { "lang", "from", "to" } },
            { "widget", new[] { "type" } }
        };

        /// <summary>
        /// Holds tag names to unwrap; SanitizeNode only ever adds the single name removeableNode,
        /// once, so the list holds at most one entry across all calls.
        /// </summary>
        private static readonly List<string> DeletableNodesXpath = new List<string>();

        /// <summary>
        /// Applied before the whitelist check, so a span is judged as font and keeps font's
        /// attributes.
        /// </summary>
        public static Dictionary<string, string> RenameTags = new Dictionary<string, string>
        {
            { "span", "font" },
            { "div", "p" },
            { "strong", "b" },
            { "em", "i" }
        };

        public static Dictionary<string, string> Replaces = new Dictionary<string, string>
        {
            { "&amp;", "&"},
            { "&nbsp;", " "},
            { "\"about:","\""},
            { "href=\"www.","href=\"http://www."},
            { "align=\"middle\"","align=\"center\""}
        };

        public static List<string> Attributes = new List<string> { "width", "height" };

        private static readonly string[] UrlAttributes = { "href", "src", "action", "background" };

        public static string Sanitize(string input)
        {
            // Whitespace-only input returns an empty string without parsing.
            if (input.Trim().Length < 1)
            {
                return string.Empty;
            }

            // OptionAutoCloseOnEnd closes tags still open at the end; OptionWriteEmptyNodes writes
            // empty elements as closed.
            var doc = new HtmlDocument { OptionAutoCloseOnEnd = true, OptionWriteEmptyNodes = true };
            // Removing form from the static flags table makes the parser nest form contents as its
            // children; it stays removed for all later parses.
            HtmlNode.ElementsFlags.Remove("form");
            doc.LoadHtml(input);

            foreach (var widget in doc.DocumentNode.Descendants("widget"))
            {
                var iframe = widget.Descendants("iframe").FirstOrDefault();
                // A widget with an iframe loses its content and its contenteditable and style
                // attributes, and it keeps the iframe's src as encoded text; a missing or empty
                // src leaves it empty. Widgets without an iframe go on to SanitizeNode unchanged.
                if (iframe != null)
                {
                    widget.RemoveAllChildren(); // remove content

                    //remove attributes
                    widget.Attributes.Remove("contenteditable");
                    widget.Attributes.Remove("style");
                
                    // transform to text node
                    var attribute = iframe.Attributes["src"];
                    if (attribute != null && attribute.Value != string.Empty)
                    {
                        widget.AppendChild(doc.CreateTextNode(HtmlDocument.HtmlEncode(attribute.Value)));
                    }
                }
            }

            SanitizeNode(doc.DocumentNode);

            var xpath = CreateXPath();
            // StripHtml parses the serialized tree again and returns only its content, so the
            // children of marked nodes take their place.
            input = StripHtml(doc.DocumentNode.WriteTo().Trim(), xpath);
            input = Replaces.Aggregate(input, (current, replace) => current.Replace(replace.Key, replace.Value));
            // Replacements work on text, so the result is parsed again. Script URLs are removed
            // last so values changed by the replacements are checked too, e.g. "about:javascript:
            // becomes "javascript: and is then dropped.
            doc.LoadHtml(input);
            RemoveScriptUrls(doc.DocumentNode);
            return doc.DocumentNode.WriteTo();
        }

        /// <summary>
        /// Turns a value the portal sends with HTML entities back into text; a value that is
        /// itself HTML is sanitized as well, as it goes to an HTML editor.
        /// </summary>
        public static string DecodeText(string text, bool isHtml)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // Entities are decoded first, so HTML that arrived entity-encoded is sanitized as real
            // markup; null or empty input is returned unchanged.
            var decoded = HtmlEntity.DeEntitize(text);
            return isHtml ? Sanitize(decoded) : decoded;
        }

        private static void RemoveScriptUrls(HtmlNode root)
        {
            foreach (var node in root.DescendantsAndSelf())
            {
                if (node.NodeType != HtmlNodeType.Element)
                {
                    continue;
                }

                foreach (var name in UrlAttributes)
                {
                    var attribute = node.Attributes[name];
                    if (attribute != null && IsScriptUrl(attribute.Value))
                    {
                        node.Attributes.Remove(attribute);
                    }
                }
            }
        }

        private static bool IsScriptUrl(string value)
        {
            // A null value is treated as empty and is not a script URL.
            var decoded = HtmlEntity.DeEntitize(value ?? string.Empty) ?? string.Empty;
            // Whitespace and control characters are dropped and the text is lowercased, so forms
            // like "JaVa script:" or "java&#9;script:" are caught.
            var compact = new string(decoded.Where(c => !char.IsWhiteSpace(c) && !char.IsControl(c)).ToArray()).ToLowerInvariant();
            return compact.StartsWith("javascript:") || compact.StartsWith("vbscript:");
        }

        private static void SanitizeChildren(HtmlNode parentNode)
        {
            // Children are visited last to first; SanitizeNode renames and edits nodes but does
            // not detach them from their parent, so the indexes stay valid.
            for (var i = parentNode.ChildNodes.Count - 1; i >= 0; i--)
            {
                SanitizeNode(parentNode.ChildNodes[i]);
            }
        }

        private static void SanitizeNode(HtmlNode node)
        {
            if (node.NodeType == HtmlNodeType.Element)
            {
                if (RenameTags.ContainsKey(node.Name))
                {
                    node.Name = RenameTags[node.Name];
                }

                // apply expanded style attributes
                ExpandStyleAttributes(node);

                // specially handle A tags - favor to new window
                if ((node.Name == "a") && (!node.Attributes.Contains("target")))
                {
                    // Every link without a target gets _blank; a link that has one keeps it, since
                    // target is whitelisted for a.
                    node.SetAttributeValue("target", "_blank");
                }

                if (!Whitelist.ContainsKey(node.Name))
                {
                    // Unlisted tags are only marked with a name here; StripHtml later removes them
                    // and keeps their children. The raw text of a script or style is encoded
                    // first, so it stays text when the unwrapped HTML is parsed again.
                    if (HtmlNode.IsCDataElement(node.Name))
                    {
                        // Example: a script holding a < b becomes a &lt; b, so the later parse
                        // keeps it as text rather than markup.
                        node.InnerHtml = HtmlDocument.HtmlEncode(node.InnerHtml);
                    }
                    node.Name = "removeableNode";
                    if (!DeletableNodesXpath.Contains(node.Name))
                    {
                        DeletableNodesXpath.Add(node.Name);
                    }

                    if (node.HasChildNodes)
                    {
                        SanitizeChildren(node);
                    }

                    return;
                }

                // Remove attributes not in whitelist for this tag
                if (node.HasAttributes)
                {
                    // Walking backwards lets an attribute be removed without skipping the one
                    // after it.
                    for (var i = node.Attributes.Count - 1; i >= 0; i--)
                    {
                        var currentAttribute = node.Attributes[i];
                        var allowedAttributes = Whitelist[node.Name];

                        if (allowedAttributes != null)
                        {
                            if (!allowedAttributes.Contains(currentAttribute.Name))
                            {
                                node.Attributes.Remove(currentAttribute);
                            }
                        }
                        else
                        {
                            node.Attributes.Remove(currentAttribute);
                        }
                    }
                }
            }

            if (node.HasChildNodes)
            {
                SanitizeChildren(node);
            }
        }

        /// <summary>
        /// Expands the font-size style of a node into its size attribute.
        /// </summary>
        private static void ExpandStyleAttributes(HtmlNode node)
        {
            if (node.Attributes.Contains("style"))
            {
                // Lowercased before matching, so FONT-SIZE: Large; is recognised.
                var styles = node.Attributes["style"].Value.ToLower();

				// remove class attribute to remove style-based formatting
				node.Attributes.Remove("class");
				// class and style are removed whenever style is present, even when no size comes
				// out of it.
				node.Attributes.Remove("style");

                if (styles.Length > 0)
                {
                    // Only a single declaration works: font-size: large; splits into two parts and
                    // trims to large;, giving size 4. Two declarations give three or more parts
                    // and are ignored. A value without the trailing semicolon matches no case, so
                    // any old size is simply removed.
                    var values = styles.Split(':');

                    if (values.Length == 2)
                    {
                        if (values[0] == "font-size")
                        {
                            node.Attributes.Remove("size");
                            switch (values[1].Trim())
                            {
                                case "x-small;":
                                    node.SetAttributeValue("size", "1");
                                    break;
                                case "small;":
                                    node.SetAttributeValue("size", "2");
                                    break;
                                case "medium;":
                                    node.SetAttributeValue("size", "3");
                                    break;
                                case "large;":
                                    node.SetAttributeValue("size", "4");
                                    break;
                                case "x-large;":
                                    node.SetAttributeValue("size", "5");
                                    break;
                                case "xx-large;":
                                    node.SetAttributeValue("size", "6");
                                    break;
                				case "-webkit-xxx-large;":
									node.SetAttributeValue("size", "7");
                					break;
                            }
                        }
                    }
                }
            }
        }

		private static string StripHtml(string html, string xPath)
		{
			var doc = new HtmlDocument();
			doc.LoadHtml(html);

			// An empty xPath, when nothing was marked, skips the query; SelectNodes returns null
			// when nothing matches.
			if (xPath.Length > 0)
			{
				var nodes = doc.DocumentNode.SelectNodes(xPath);
				if (nodes != null)
				{
					foreach (var node in nodes)
					{
						// RemoveChild with keepGrandChildren true puts the node's children in its
						// place, so a marked node wrapping <b>x</b> leaves just <b>x</b>.
						node.ParentNode.RemoveChild(node, true);
					}
				}
			}

			return doc.DocumentNode.WriteContentTo();
		}

        private static string CreateXPath()
        {
            var result = string.Empty;

            // Joins entries with | into one XPath union: one entry gives //removeableNode, two
            // give //a|//b, and none give an empty string.
            for (int i = 0; i < DeletableNodesXpath.Count; i++)
            {
                if (i != DeletableNodesXpath.Count - 1)
                {
                    result += string.Format("//{0}|", DeletableNodesXpath[i]);
                }
                else
                {
                    result += string.Format("//{0}", DeletableNodesXpath[i]);
                }
            }

            return result;
        }
    }
}
