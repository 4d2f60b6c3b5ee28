/*
 * Accumulates an HTML report in a StringBuilder and pushes the whole page into the form's web
 * browser control each time a tag or spoiler is added. The text always begins with a fixed head
 * holding the CSS classes that tags refer to. HtmlEnd is appended only when the page is rendered,
 * so the builder stays open for more content. Spoilers are collapsible blocks whose title toggles
 * the visibility of a content block found by a generated id.
 */
using System;
using System.Text;
using ApiSamples.Forms;

namespace ApiSamples.Tools
{
    public class HtmlBuilder : IHtmlBuilder
    {
        /// <summary>
        /// AddSpoiler fills the double-bracket placeholders; the title's click handler flips the
        /// content block's display between none and visible.
        /// </summary>
        private const string SpoilerTemplate = @"
			<div class=""spoil [[CLASS]]"" style=""border:1px solid; background:f5fff5; margin-top: 5px"">
				<div class=""spoiltitle""
					onclick=""
						var node = document.getElementById('[[ID]]');
						if (node.style.display == 'none')
						{
							node.style.display = '';
							this.innerText = '* [[CAPTION]]';
						}
						else
						{
							node.style.display = 'none';
							this.innerText = '* [[CAPTION]]';
						}"">* [[CAPTION]]</div>
				<div class=""spoilcontent1"" style=""display:[[OPEN]]"" id=""[[ID]]"">
					<pre class=""spoilcontent2"">[[CONTENT]]</pre>
				</div>
			</div>
";

        private const string HtmlHead = @"
<html>
<head>
	<style type=""text/css"">
		.red1
		{
			color: #100000;
		}
		.red2
		{
			color: #300000;
		}
		.red3
		{
			color: #600000;
		}
		.green1
		{
			color: #001000;
		}
		.green2
		{
			color: #003000;
		}
		.green3
		{
			color: #006000;
		}
		.blue1
		{
			color: #000010;
		}
		.blue2
		{
			color: #000030;
		}
		.blue3
		{
			color: #000060;
		}
		.fn14
		{
			font-size: 14;
			font-weight: normal;
		}
		.left50
		{
			margin-left: 50px;
		}
		.div1
		{
			font-size: 14;
			font-weight: normal;
			color: #000000;
		}
		.urlm
		{
			color: white;
			padding: 2px;
			font-size: 14;
		}
		.get
		{
			background-color: #468847;
		}
		.post
		{
			background-color: #f89406;
		}
		.put
		{
			background-color: #3a87ad;
		}
		.delete
		{
			background-color: #b94a48;
		}
		.urlu
		{
			color: #0000ff;
			margin-left: 10px;
			font-size: 14;
			font-weight: normal;
		}
		.spoil
		{
			border: 1px solid;
			background: f5fff5;
			margin-top: 5px;
		}
		.spoiltitle
		{
			font-size: 12;
			font-weight: bold;
			cursor: hand;
			text-decoration: underline;
			margin-left:10px;
		}
		.spoilcontent1
		{
			font-weight: normal;
			margin-left: 40px;
			background: #fff0f0;
			font-size: 15;
		}
		.spoilcontent2
		{
			padding-left: 15px;
			padding-top: 5px;
			background: #fff0f0;
			font-size: 15;
		}
		.mtop20
		{
			margin-top: 20px;
		}
		.mtop40
		{
			margin-top: 40px;
		}
		.mleft40
		{
			margin-left: 40px;
		}
		.u
		{
			text-decoration: underline;
		}
	</style>
</head>
<body>
";
        private const string HtmlEnd = @"
</body>
</html>";
        private readonly Form_BaseDemo form;
        private StringBuilder htmlText = new StringBuilder();
        /// <summary>
        /// Numbers the spoiler ids; Clear does not reset it, so ids stay unique for the builder's
        /// lifetime.
        /// </summary>
        private int spoilerId = 1;
        
        /// <summary>
        /// Heading text that Clear re-adds; the constructor's own call to Clear runs before this
        /// can be set, so no heading appears then.
        /// </summary>
        public string CurrentActionText { get; set; }

        public HtmlBuilder(Form_BaseDemo form)
        {
            this.form = form;
            Clear();
        }

        public void Clear()
        {
            // The browser is blanked first, then the builder restarts from the head.
            form.webBrowser1.DocumentText = "";

            htmlText.Clear();
            htmlText.Append(HtmlHead);

            if (!String.IsNullOrEmpty(CurrentActionText))
                AddH(CurrentActionText, 1, "green3");
        }
        
        public void Update(string tempText = null)
        {
            // tempText is shown after the content but not stored, so the next update drops it.
            form.webBrowser1.DocumentText = ToString(tempText);
        }

        /// <summary>
        /// Appends raw text without refreshing the browser; callers such as AddTag refresh
        /// afterwards.
        /// </summary>
        public IHtmlBuilder Add(string content)
        {
            htmlText.Append(content);
            return this;
        }

        public IHtmlBuilder AddDiv(string content, string classes = null, params string[] styles)
        {
            return AddDiv(i => i.Add(content), classes, styles);
        }

        public IHtmlBuilder AddDiv(Action<IHtmlBuilder> content, string classes = null, params string[] styles)
        {
            // Every div gets the div1 class in front of any caller classes; with no classes, the
            // attribute is div1 followed by a space.
            return AddTag("div", content, "div1 " + classes, styles);
        }

        public IHtmlBuilder AddSpan(string content, string classes = null, params string[] styles)
        {
            return AddSpan(i => i.Add(content), classes, styles);
        }

        public IHtmlBuilder AddSpan(Action<IHtmlBuilder> content, string classes = null, params string[] styles)
        {
            return AddTag("span", content, classes, styles);
        }

        public IHtmlBuilder AddH(string content, int size, string classes = null, params string[] styles)
        {
            // size is appended to h, so 2 gives an h2 element.
            return AddTag("h" + size, i => i.Add(content), classes, styles);
        }

        public IHtmlBuilder AddTag(string tag, Action<IHtmlBuilder> content, string classes = null,
            params string[] styles)
        {
            htmlText.AppendFormat("<{0}", tag);
            if (!String.IsNullOrEmpty(classes))
                htmlText.AppendFormat(" class=\"{0}\"", classes);
            // Styles are joined with semicolons, so margin-left: 5px and color: red become one
            // style attribute.
            if (styles.Length > 0)
                htmlText.AppendFormat(" style=\"{0}\"", String.Join("; ", styles));
            htmlText.Append(">");
            // The callback runs between the opening and closing tags and writes into this same
            // builder, so nested calls land inside the element.
            content(this);
            htmlText.AppendFormat("</{0}>", tag);

            // Each tag re-renders the entire page, so the browser shows progress while a long demo
            // runs.
            Update();

            return this;
        }

        public IHtmlBuilder AddSpoiler(string caption, string content, bool open = false, string classes = null)
        {
            // Leading and trailing line breaks are trimmed before the content passes through
            // HtmlExtensions.Mask.
            content = HtmlExtensions.Mask(content.Trim('\r', '\n'));
            // A null classes value removes the class placeholder, since String.Replace treats a
            // null replacement as empty. Ids run spoiler1, spoiler2 and so on, and a closed
            // spoiler gets display:none.
            htmlText.Append(SpoilerTemplate
                .Replace("[[CLASS]]", classes)
                .Replace("[[CAPTION]]", caption)
                .Replace("[[CONTENT]]", content)
                .Replace("[[ID]]", "spoiler" + (spoilerId++))
                .Replace("[[OPEN]]", open ? "" : "none"));

            Update();

            return this;
        }

        public override string ToString()
        {
            return ToString("");
        }

        public string ToString(string tempText)
        {
            // HtmlEnd is added on each call rather than stored, so htmlText can keep growing.
            return htmlText.ToString() + tempText + HtmlEnd;
        }
    }
}
