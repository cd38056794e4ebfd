/*
 * Presents a drop-down list drawn as an HTML select element inside an embedded HTML editor,
 * wrapped as a Windows Forms container. Until the editor reports ready state "complete",
 * Items.Add, Text and DropDownWidth store their values in cache fields. The ready handler replays
 * those values into the page and only then starts watching navigation. The page reports a change
 * by navigating to a URL containing "combochanged.php", which BeforeNavigate cancels and turns
 * into SelectedIndexChanged. Item and text access go through the Gecko select wrapper and throw
 * under the IE engine.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Adaptor;
using Gecko.DOM;
using Utilities;

namespace quavitra
{
	public class HtmlComboBox : ContainerControl
	{
        private EventHandler _selectedIndexChanged;
        public event EventHandler SelectedIndexChanged
        {
            add { _selectedIndexChanged += value; }
            remove { _selectedIndexChanged -= value; }
        }

        /// <summary>
        /// onchange sends the selected value out by navigating to a placeholder URL. The host
        /// cancels that navigation and raises its own event instead.
        /// </summary>
        private const string _htmlPage = 
			@"<html>
				<head>

				<script type='text/javascript'>

				function OnChange(event) 
				{						
					// TODO - this event/message passing technique will not work with IE. -					
					location.href='http://somehost/combochanged.php?'+ event.target.value;
				}
				</script>
			
				<style>
					body.fillpage
					{
						width: 100%; 
						height: 100%; 
						padding: 0 0 0 0; 
						margin: 0 0 0 0; 
						overflow: hidden;
					}

					select.fillpage
					{
						position:absolute;
						top: 0px;
						left: 0px;
						width: 100%; 
						height: 100%; 
						display: inline;
					}

				</style>
				</head>
				<body contentEditable=""false"" class=""fillpage"" tabindex=""-1""><select class=""fillpage"" id=""combobox"" onchange=""OnChange(event)""></select></body></html>";

		internal HtmlEditorAdaptor _htmlEditor;
		internal List<string> _cachedItems = new List<string>();
		/// <summary>
		/// Set once when loading completes and never cleared. It decides whether members cache
		/// values or write them to the select element.
		/// </summary>
		internal bool _comboReady;

		protected string _cachedText;
		protected int? _cachedDropDownWidth;

		public HtmlComboBox()
		{
			_htmlEditor = new HtmlEditorAdaptor
			{
				IsDesignMode = false,
				Dock = DockStyle.Fill,
				IsContextMenuEnabled = false
			};

			_htmlEditor.LoadDocument(_htmlPage);
			_htmlEditor.HtmlEvent += HtmlComboBox_HtmlEvent;
			_htmlEditor.ReadyStateChanged += HtmlComboBox_ReadyStateChanged;

			if (HtmlEditorFactory.IsIE())
			{
				HtmlEditorFocusFixer.Fix(_htmlEditor, this);
			}

			Items = new HtmlComboBoxItems(this);
			
			Controls.Add(_htmlEditor);
		}

		void HtmlComboBox_HtmlEvent(object o, HtmlEventArgs htmlEventArgs)
		{
			bool isFocusIn = htmlEventArgs.Event.EventType == "focusin";
		}

		void HtmlComboBox_ReadyStateChanged(object sender, ReadyStateChangedEventArgs readyStateChangedEventArgs)
		{
			if (readyStateChangedEventArgs.ReadyState == "complete")
			{
				// The flag must be set before the replay. Otherwise Items.Add would append to
				// _cachedItems while the foreach enumerates it, which throws.
				_comboReady = true;

				foreach (var cachedItem in _cachedItems)
				{
					Items.Add(cachedItem);
				}

				if (_cachedDropDownWidth.HasValue)
				{
					DropDownWidth = _cachedDropDownWidth.Value;
				}

				if (_cachedText != null)
				{
					Text = _cachedText;
				}

				// Navigation is watched only after loading completes, so the initial document load
				// is not intercepted.
				_htmlEditor.BeforeNavigate += HtmlEditor_BeforeNavigate;
			}
		}

		void HtmlEditor_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			var targetUrl = e.Target;

			string arguments;

			if (ParseUrl(targetUrl, @"combochanged.php", out arguments))
			{
				// Cancelling keeps the placeholder URL from loading; the selected value is then
				// read through Text.
				e.Cancel = true;

				if (_selectedIndexChanged != null)
				{
					_selectedIndexChanged(this, EventArgs.Empty);
				}
			}
		}

		static bool ParseUrl(string targetUrl, string idString, out string arguments)
		{
			arguments = string.Empty;

			if (targetUrl.IndexOf(idString)==-1)
			{
				return false;
			}

			var startIndex = targetUrl.IndexOf(idString);

			var proposedArgument = targetUrl.Substring(startIndex + idString.Length + 1);

			if (!string.IsNullOrEmpty(proposedArgument))
			{
				arguments = proposedArgument;
			}

			return true;
		}

		internal IHTMLElement GetComboBoxElement()
		{
			if (_htmlEditor == null) { return null; }
			if (_htmlEditor.DocumentHTML == null) { return null; }

			return _htmlEditor.DocumentHTML.GetElementByID("combobox");
		}

		/// <summary>
		/// Under Gecko, GetComboBoxElement must return an HTMLElementAdaptor whose wrapped element
		/// is the select; the casts rely on that.
		/// </summary>
		private GeckoSelectElement GeckoGetComboBox()
		{
			if (HtmlEditorFactory.IsIE())
			{
				throw new ApplicationException("Programmer error IE should not call this method");
			}

			return (GeckoSelectElement)(((HTMLElementAdaptor)GetComboBoxElement()).m_wrappedElement);
		}

		public class HtmlComboBoxItems
		{
			private HtmlComboBox _parent;

			public HtmlComboBoxItems(HtmlComboBox parent)
			{
				_parent = parent;
			}

			/// <summary>
			/// Under IE this throws. Before the combo is ready, the item is cached and added later
			/// in order.
			/// </summary>
			public void Add(string item)
			{
				if (HtmlEditorFactory.IsIE())
				{
					throw new NotImplementedException();
				}

				if (!_parent._comboReady)
				{
					_parent._cachedItems.Add(item);
				}
				else
				{
					GeckoSelectElement combo = _parent.GeckoGetComboBox();
					// Each call rewrites the whole inner HTML with one more option. The item text
					// is inserted unencoded, so markup in it is parsed.
					combo.InnerHtml += string.Format("<option>{0}</option>", item);
				}
			}
		}

		public override string Text
		{
			get
			{
				// Before the combo is ready, the getter returns the cached value, or an empty
				// string if none was set.
				if (!_comboReady) 
				{
					return _cachedText ?? string.Empty;
				}

				var combo = GeckoGetComboBox();

				return combo.Value;
			}
			set
			{
				if (!_comboReady) 
				{
					_cachedText = value;
				}
				else
				{
					var combo = GeckoGetComboBox();
					combo.Value = value;
				}
			}
		}

		public HtmlComboBoxItems Items { get; private set; }

		public int DropDownWidth
		{
			get { throw new NotImplementedException(); }
			set
			{
				if (!_comboReady)
				{
					_cachedDropDownWidth = value;
				}
				else
				{
					var combo = GetComboBoxElement();
					// Sets a Width attribute such as "120px" through the generic element
					// interface, so this path avoids the Gecko cast.
					combo.SetAttribute("Width", value + "px", 0);
				}
			}
		}
		public int MaxDropDownItems { get; set; }
	}
}
