/*
 * Shows XML as formatted, read-only HTML by running it through a compiled XSLT and placing the
 * result in the body of an embedded HTML editor. Setup loads a base page that carries the CSS and
 * clears the ready flags. The ready-state handler waits for a "loading" state followed by
 * "complete". It then transforms any XML already set, marks setup complete, runs the actions that
 * were queued and unsubscribes itself. After that, setting Xml transforms at once, and Perform
 * runs its action at once instead of queuing it. Zoom goes through a replaceable delegate; the
 * default one sets a CSS zoom on the body through Perform.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using Adaptor;
using NetLoc;
using Utilities.Progress;

namespace Synozo.FormattedEditor
{
	public class XmlDisplayControl : System.Windows.Forms.UserControl
	{
		public delegate void ApplyZoomHandler();

		/// <summary>
		/// Handed to every transform by LoadXml as XSLT parameters in the empty namespace; entries
		/// added later take effect on the next LoadXml.
		/// </summary>
		readonly Dictionary<string, object> xslParams = new Dictionary<string, object>();
		/// <summary>
		/// Keys get a "urn:" prefix when passed to the transform, so "extensions" becomes
		/// "urn:extensions"; Dictionary.Add throws on a duplicate name.
		/// </summary>
		readonly Dictionary<string, object> xslExtensions = new Dictionary<string, object>();
		private XslCompiledTransform xform;
		/// <summary>
		/// Actions that Perform received before loading finished; the ready-state handler runs them
		/// in order and then clears the list.
		/// </summary>
		List<System.Threading.ThreadStart> postSetupActions = new List<System.Threading.ThreadStart>();

		/// <summary>
		/// True only between the completed load and Dispose; it decides whether Xml and Perform act
		/// at once or wait.
		/// </summary>
		private bool setupComplete;
		/// <summary>
		/// Lets a "complete" state count only after a "loading" state for the current Setup has
		/// been seen.
		/// </summary>
		private bool loadingStarted;
		private string css;
		private string xml;
		private ApplyZoomHandler applyZoom;
		private double zoom = 1;
		private System.Drawing.Size minimumSize = new System.Drawing.Size(0, 0);
		private System.ComponentModel.IContainer components;
		private quavitra.HtmlEditorAdaptorWithoutWsPreWrap uiHtmlEditor;

		public XmlDisplayControl()
			: this(null)
		{
		}

		public XmlDisplayControl(ApplyZoomHandler handleZoom)
		{
			InitializeComponent();
			Localizer.Ctrl(this);

			// In the designer the editor is hidden and a white background is shown instead.
			if (System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime)
			{
				uiHtmlEditor.Visible = false;
				BackColor = System.Drawing.Color.White;
			}
			quavitra.HtmlEditorFocusFixer.Fix(uiHtmlEditor, this);

			// A null handler falls back to DefaultApplyZoom, so ApplyZoom always has a delegate to
			// call.
			applyZoom = handleZoom ?? new ApplyZoomHandler(DefaultApplyZoom);

			// Every transform can then call the XsltExtensions methods through the namespace
			// "urn:extensions".
			AddXslExtension("extensions", new XsltExtensions());
		}

		protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
		{
			// Returning true marks F5 as handled, so the key goes no further than this control.
			if (keyData == System.Windows.Forms.Keys.F5)
			{
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// Parses the XSLT text and compiles it through the XmlReader overload.
		/// </summary>
		public void Setup(string css, string xslt)
		{
			Setup(css, XmlReader.Create(new StringReader(xslt)));
		}

		/// <summary>
		/// Compiles with the default XsltSettings and resolver before handing the transform to the
		/// main overload.
		/// </summary>
		public void Setup(String css, XmlReader xslt)
		{
			XslCompiledTransform transform = new XslCompiledTransform();
			transform.Load(xslt);
			Setup(css, transform);
		}

		/// <summary>
		/// Can be called more than once; each call swaps the transform and CSS and starts a fresh
		/// page load.
		/// </summary>
		public void Setup(String css, XslCompiledTransform xslt)
		{
			this.xform = xslt;
			this.css = css;

			// Removing before adding keeps exactly one subscription, even after repeated Setup
			// calls or after the handler has already removed itself.
			uiHtmlEditor.ReadyStateChanged -= uiHtmlEditor_ReadyStateChanged;
			uiHtmlEditor.ReadyStateChanged += uiHtmlEditor_ReadyStateChanged;

			// The CSS text replaces the {$CSS} marker in the shared editor base page.
			String baseHtml = FormattedEditorControl.EditorBaseHtml.Replace("{$CSS}", css);

			// Reset before loading, so the XML and queued actions wait for the new page instead of
			// acting on the old one.
			setupComplete = false;
			loadingStarted = false;

			// The page load and the zoom run on the UI thread; the default zoom is itself deferred
			// by Perform until loading completes.
			ProgressUtils.InvokeOnUIThread(delegate
			    {
				    this.uiHtmlEditor.LoadDocument(baseHtml);
				    this.ApplyZoom();
			    });
		}

		public void AddXslExtension(string name, object xslExtension)
		{
			xslExtensions.Add(name, xslExtension);
		}

		[ReadOnly(true)]
		[Browsable(false)]
		public string Xml
		{
			get { return this.xml; }
			set
			{
				// Before setup completes the value is only stored, and the ready-state handler
				// transforms it later; setting null never clears what is shown.
				xml = value;
				if (setupComplete && xml != null)
					LoadXml();
			}
		}

		[Browsable(false)]
		public string Css
		{
			get { return css; }
		}

		[Browsable(false)]
		public XslCompiledTransform Transform
		{
			get { return xform; }
		}


		/// <summary>
		/// Wraps the action in a new delegate and queues it, so calls made before loading finishes
		/// still run, in call order, once it completes.
		/// </summary>
		public void Perform(System.Threading.ThreadStart action)
		{
			if (setupComplete)
			{
				action();
			}
			else
			{
				postSetupActions.Add(delegate {action();});
			}
		}


		public IHtmlEditorAdaptor HtmlEditor
		{
			get { return uiHtmlEditor; }
		}

		public Dictionary<string, object> XslParams
		{
			get { return xslParams; }
		}

		/// <summary>
		/// Rebuilds a full page by putting the body's current innerHTML in place of the "&lt;!--
		/// body --&gt;" marker of the base page with the CSS filled in.
		/// </summary>
		public string GetHtmlSource()
		{
			// Handle the case where the ready state hasn't completed, so the content here will be bogus.
			if (!HtmlEditor.IsDocumentLoaded)
				return string.Empty;

			quavitra.IHTMLElement body = HtmlEditor.HtmlDocument2.GetBody();
			if (body == null)
				return string.Empty;

			return FormattedEditorControl.EditorBaseHtml
				.Replace("{$CSS}", css)
				.Replace("<!-- body -->", HtmlEditor.HtmlDocument2.GetBody().innerHTML);
		}

		[ReadOnly(true)]
		[Browsable(false)]
		public double Zoom
		{
			get { return this.zoom; }
			set
			{
				this.zoom = value;
				this.ApplyZoom();
			}
		}

		/// <summary>
		/// For the states "loading", "interactive", "complete" the first sets loadingStarted, the
		/// second is ignored and the third finishes setup; a "complete" with no "loading" before it
		/// is ignored.
		/// </summary>
		private void uiHtmlEditor_ReadyStateChanged(object sender, quavitra.ReadyStateChangedEventArgs e)
		{
			if (e.ReadyState == "loading")
			{
				loadingStarted = true;
				return;
			}
			if (!loadingStarted || e.ReadyState != "complete")
				return;

			// finished loading
			if (xml != null)
				LoadXml();

			// Set only after the XML has been transformed, so queued actions such as printing see
			// the rendered content.
			setupComplete = true;
			foreach (System.Threading.ThreadStart action in postSetupActions)
			{
				action();
			}
			postSetupActions.Clear();

			// remove after running
			this.uiHtmlEditor.ReadyStateChanged -= this.uiHtmlEditor_ReadyStateChanged;
		}

		/// <summary>
		/// Builds a new argument list on each call, transforms the stored XML string with the
		/// transform's own output settings, and sets the body's innerHTML to the result on the UI
		/// thread; it needs both the transform and a non-null Xml.
		/// </summary>
		private void LoadXml()
		{
			XsltArgumentList args = new XsltArgumentList();
			foreach (KeyValuePair<string, object> param in this.xslExtensions)
			{
				args.AddExtensionObject("urn:" + param.Key, param.Value);
			}
			foreach (string key in this.xslParams.Keys)
			{
				args.AddParam(key, "", this.xslParams[key]);
			}

			System.Text.StringBuilder html = new System.Text.StringBuilder();
			using (XmlWriter writer = XmlWriter.Create(html, this.xform.OutputSettings))
			{
				this.xform.Transform(XmlReader.Create(new StringReader(xml)), args, writer);
				writer.Flush();
				ProgressUtils.InvokeOnUIThread(delegate
				    {
					    this.uiHtmlEditor.HtmlDocument2.GetBody().innerHTML = html.ToString();
				    });
			}
		}

		/// <summary>
		/// The value lives in this control's own field and is not passed to the base property.
		/// </summary>
		public override System.Drawing.Size MinimumSize
		{
			get { return minimumSize; }
			set { minimumSize = value; }
		}

		/// <summary>
		/// Set-only; a null handler trips the assertion in debug builds.
		/// </summary>
		public ApplyZoomHandler ZoomHandler
		{
			set
			{
				Debug.Assert(value != null);
				this.applyZoom = value;
			}
		}

		/// <summary>
		/// Called when Zoom is set and after each page load started by Setup.
		/// </summary>
		protected virtual void ApplyZoom()
		{
			applyZoom();
		}

		/// <summary>
		/// Replaces the whole text of the first style sheet (index 0) in the loaded document, which
		/// needs a loaded page.
		/// </summary>
		public void ChangeCss(string newCss)
		{
			object item = 0;
			quavitra.IHTMLStyleSheet stylesheet = uiHtmlEditor.HtmlDocument2.GetStyleSheets().Item(ref item) as quavitra.IHTMLStyleSheet;
			stylesheet.SetCssText(newCss);
		}

		/// <summary>
		/// Goes through Perform, so before loading completes the change is queued. The invariant
		/// culture writes 1.5 as "1.5" and never as "1,5".
		/// </summary>
		public void DefaultApplyZoom()
		{
			Perform(delegate
				{
					this.uiHtmlEditor.HtmlDocument2.GetBody().style.SetAttribute("zoom",
					                           zoom.ToString(CultureInfo.InvariantCulture),
					                           0);
				});
		}

		public bool IsContextMenuEnabled
		{
			get { return uiHtmlEditor.IsContextMenuEnabled; }
			set { uiHtmlEditor.IsContextMenuEnabled = value; }
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Clearing the flag makes later Perform calls queue instead of touching the editor,
			// and makes setting Xml only store the value.
			if (disposing)
				setupComplete = false;

			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.uiHtmlEditor = new quavitra.HtmlEditorAdaptorWithoutWsPreWrap();
			this.SuspendLayout();
			// 
			// uiHtmlEditor
			// 
			this.uiHtmlEditor.DefaultComposeSettings.BackColor = System.Drawing.Color.White;
			this.uiHtmlEditor.DefaultComposeSettings.DefaultFont = new System.Drawing.Font("Arial", 10F);
			this.uiHtmlEditor.DefaultComposeSettings.Enabled = false;
			this.uiHtmlEditor.DefaultComposeSettings.ForeColor = System.Drawing.Color.Black;
			this.uiHtmlEditor.DefaultPreamble = quavitra.EncodingType.Unicode;
			this.uiHtmlEditor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiHtmlEditor.DocumentEncoding = quavitra.EncodingType.utf_8;
			this.uiHtmlEditor.IsActivationEnabled = false;
			this.uiHtmlEditor.Location = new System.Drawing.Point(0, 0);
			this.uiHtmlEditor.Name = "uiHtmlEditor";
			this.uiHtmlEditor.SelectionAlignment = System.Windows.Forms.HorizontalAlignment.Left;
			this.uiHtmlEditor.SelectionBackColor = System.Drawing.Color.Empty;
			this.uiHtmlEditor.SelectionBullets = false;
			this.uiHtmlEditor.SelectionFont = null;
			this.uiHtmlEditor.SelectionForeColor = System.Drawing.Color.Empty;
			this.uiHtmlEditor.SelectionNumbering = false;
			this.uiHtmlEditor.Size = new System.Drawing.Size(307, 206);
			this.uiHtmlEditor.TabIndex = 0;
			// 
			// XmlDisplayControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.uiHtmlEditor);
			this.Name = "XmlDisplayControl";
			this.Size = new System.Drawing.Size(307, 206);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
