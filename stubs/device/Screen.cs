// The device stand-in's screen: what the shown page holds, as text, with a number (#n) for each
// thing a finger can use; open alerts and action sheets, notifications, and what was opened or
// shared since the last print.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Element = Xamarin.Forms.Element;

namespace TelteBexDevice
{
    /// <summary>Something on screen that a command can use: an element, or a row of a list.</summary>
    public class Target
    {
        public Element Element;
        public int Row = -1;
        public string Text;
    }

    public class Screen
    {
        readonly StringBuilder text = new StringBuilder();
        public List<Target> Targets { get; } = new List<Target>();
        public List<WebView> WebViews { get; } = new List<WebView>();

        public static Screen Render()
        {
            var screen = new Screen();
            var pages = Platform.ShownPages();
            if (pages.Count > 0)
            {
                var page = pages[pages.Count - 1];
                var background = (page as ContentPage)?.Content?.BackgroundColor ?? Color.Default;
                var shade = background.IsDefault || background.A == 0 ? "" : string.Format(" [background #{0:X2}{1:X2}{2:X2}]", (int)(background.R * 255), (int)(background.G * 255), (int)(background.B * 255));
                screen.text.AppendLine("==== " + (string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title) + " ====" + shade);
                screen.Walk(page, false);
            }
            return screen;
        }

        public override string ToString() => text.ToString();

        string Number(Element element, string label, int row = -1)
        {
            Targets.Add(new Target { Element = element, Row = row, Text = label });
            return "#" + Targets.Count;
        }

        void Line(string line)
        {
            if (!string.IsNullOrWhiteSpace(line)) text.AppendLine(line);
        }

        static bool Tappable(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        static string LabelText(Label label)
        {
            if (label.FormattedText != null && label.FormattedText.Spans.Any(s => !string.IsNullOrWhiteSpace(s.Text)))
            {
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text)).Trim();
            }
            return label.Text?.Trim();
        }

        void Walk(Element element, bool inTappable)
        {
            if (element is VisualElement visual && !visual.IsVisible) return;
            switch (element)
            {
                case Label label:
                    var value = LabelText(label);
                    if (string.IsNullOrWhiteSpace(value)) return;
                    Line(Tappable(label) ? Number(label, value) + " " + value : value);
                    return;
                case Button button:
                    Line("[" + Number(button, button.Text) + " " + button.Text + "]");
                    return;
                case ImageButton imageButton:
                    Line("[" + Number(imageButton, "image") + " image " + Source(imageButton.Source) + "]");
                    return;
                case Entry entry:
                    Line(Number(entry, entry.Placeholder) + " [" + entry.Placeholder + ": " + (entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text) + "]");
                    return;
                case Editor editor:
                    Line(Number(editor, editor.Placeholder) + " [" + editor.Placeholder + ": " + editor.Text + "]");
                    return;
                case CheckBox checkBox:
                    text.Append(Number(checkBox, "check") + (checkBox.IsChecked ? " [x] " : " [ ] "));
                    return;
                case Picker picker:
                    Line(Number(picker, picker.Title) + " <" + picker.Title + ": " + picker.SelectedItem + "> (" + string.Join(" | ", picker.Items) + ")");
                    return;
                case DatePicker datePicker:
                    Line(Number(datePicker, "date") + " <date: " + datePicker.Date.ToString("yyyy-MM-dd") + ">");
                    return;
                case Image image:
                    var source = Source(image.Source);
                    if (source != "") Line("(image " + source + ")");
                    return;
                case ListView list:
                    WalkList(list);
                    return;
                case WebView web:
                    WebViews.Add(web);
                    WalkWeb(web);
                    return;
                case View view when Tappable(view) && !inTappable:
                    var start = text.Length;
                    var number = Number(view, "");
                    WalkChildren(element, true);
                    var inner = text.ToString(start, text.Length - start).Trim().Replace(Environment.NewLine, " ");
                    Targets[Targets.Count - 1].Text = inner;
                    text.Length = start;
                    Line(number + " " + inner);
                    return;
            }
            WalkChildren(element, inTappable);
        }

        void WalkChildren(Element element, bool inTappable)
        {
            if (element is Page page && !(element is ContentPage)) return;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                Walk(child, inTappable);
            }
        }

        static string Source(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File ?? "";
                case UriImageSource uri: return uri.Uri?.ToString() ?? "";
                default: return "";
            }
        }

        void WalkList(ListView list)
        {
            var items = list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            for (int i = 0; i < items.Count; i++)
            {
                var cell = list.ItemTemplate is DataTemplateSelector selector
                    ? selector.SelectTemplate(items[i], list).CreateContent()
                    : list.ItemTemplate?.CreateContent();
                string row;
                if (cell is ViewCell viewCell)
                {
                    viewCell.BindingContext = items[i];
                    var inner = new Screen();
                    inner.Walk(viewCell.View, true);
                    row = inner.ToString().Trim().Replace(Environment.NewLine, " ");
                }
                else if (cell is TextCell textCell)
                {
                    textCell.BindingContext = items[i];
                    row = textCell.Text;
                }
                else row = items[i]?.ToString();
                Line(Number(list, row, i) + " row: " + row);
            }
        }

        void WalkWeb(WebView web)
        {
            var control = (Platform.GetRenderer(web) as WebViewRenderer)?.Control;
            var document = control?.Document;
            Line("[web page " + (control?.Url ?? "(not loaded)") + "]");
            if (document?.Body == null) return;
            var line = new StringBuilder();
            WalkDom(document.Body, line);
            Line("| " + line.ToString().Trim());
            Line("[end of web page]");
        }

        static readonly HashSet<string> blocks = new HashSet<string> { "DIV", "P", "H1", "H2", "H3", "H4", "H5", "H6", "LI", "UL", "FORM", "SECTION", "TR", "BR", "HEADER", "FOOTER", "LABEL" };

        void WalkDom(INode node, StringBuilder line)
        {
            foreach (var child in node.ChildNodes)
            {
                if (child is IText textNode)
                {
                    var value = textNode.Text.Trim();
                    if (value != "") line.Append(value + " ");
                    continue;
                }
                if (!(child is IElement element)) continue;
                if (element.LocalName == "script" || element.LocalName == "style" || element.HasAttribute("hidden")) continue;
                if ((element.GetAttribute("style") ?? "").Replace(" ", "").Contains("display:none")) continue;
                var id = element.Id != null ? "#" + element.Id : "";
                switch (element)
                {
                    case IHtmlInputElement input:
                        line.Append("[" + element.LocalName + id + ": " + (input.Type == "password" ? new string('*', input.Value.Length) : input.Value) + "] ");
                        continue;
                    case IHtmlTextAreaElement area:
                        line.Append("[textarea" + id + ": " + area.Value + "] ");
                        continue;
                    case IHtmlButtonElement button:
                        line.Append("[button" + id + " " + button.TextContent.Trim() + "] ");
                        continue;
                }
                bool block = blocks.Contains(element.TagName);
                if (block) Break(line);
                WalkDom(element, line);
                if (block) Break(line);
            }
        }

        void Break(StringBuilder line)
        {
            if (line.ToString().Trim() != "") Line("| " + line.ToString().Trim());
            line.Clear();
        }
    }
}
