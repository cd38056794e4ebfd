using System;
using System.Windows.Forms;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Linq;
using Microsoft.CSharp;

namespace Utilities
{
	public partial class DebugConsole : Form
	{
		public DebugConsole()
		{
			InitializeComponent();
			// Seeds the editor with a sample snippet that uses the Print helper.
			uiCode.Text = "Print(\"hello\");";
		}

		/// <summary>
		/// Each call adds a new tab, even for a repeated name, with a property grid that edits obj
		/// directly.
		/// </summary>
		public void AddPropertyGrid(string name, object obj)
		{
			var propertyGrid = new PropertyGrid();
			propertyGrid.Dock = DockStyle.Fill;
			var page = new TabPage(name);
			page.Controls.Add(propertyGrid);
			uiTabControl.TabPages.Add(page);
			propertyGrid.SelectedObject = obj;
		}

		private void uiExec_Click(object sender, EventArgs e) 
		{
			try
			{
				// The snippet becomes the body of Temp.Main. Compile errors come back as text, not
				// as exceptions.
				uiResults.Text = CompileAndRun(this.basecode.Replace("/* CODE */", uiCode.Text));
			}
			catch (TargetInvocationException tie)
			{
				// Exceptions thrown by the snippet arrive wrapped by Invoke, so the inner
				// exception is shown. Any other exception type leaves this handler.
				uiResults.Text = tie.InnerException.ToString() + tie.InnerException.StackTrace;
			}
		}
		/// <summary>
		/// Static so that compiled snippets can reach it through DebugConsole.Print. It is shared
		/// by every console window.
		/// </summary>
		public static System.Text.StringBuilder Output = new System.Text.StringBuilder();

		public static void Print(params object[] p) 
		{ 
			// With one argument, appends it as a line. Otherwise the first argument is a format
			// string and the rest fill it, with no newline added: Print("{0}+{1}", 1, 2) appends
			// "1+2".
			if (p.Length == 1)
				Output.AppendLine(p[0].ToString());
			else
				Output.AppendFormat(p[0].ToString(), p.Skip(1).ToArray());		
		}
		/// <summary>
		/// The template's Print forwards to DebugConsole.Print, so output lands in the shared
		/// buffer. The template's own Output field is never read.
		/// </summary>
		private string basecode = @"
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Text;
using Synozo;
//using System.Linq;

namespace Utilities 
{
    public class Temp 
    {
        public static StringBuilder Output = new StringBuilder();

        static public void Main() 
        {
            /* CODE */
        }

        static public void Print(params object[] p) 
        {
            Utilities.DebugConsole.Print(p);
        }
    }
}";

		private string CompileAndRun(params string[] code)
		{
			CompilerParameters parameters = new CompilerParameters();
			Directory.GetCurrentDirectory();
			parameters.GenerateInMemory = true;
			parameters.TreatWarningsAsErrors = false;
			parameters.GenerateExecutable = false;
			// Every loaded assembly with a file location is referenced, so snippets can use any
			// type the host has loaded. Assemblies whose Location is empty or throws are skipped.
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				try
				{
				    string location = assembly.Location;
				    if (!string.IsNullOrEmpty(location))
				        parameters.ReferencedAssemblies.Add(location);
				}
				catch
				{
				}
			}

			CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider();

			CompilerResults results = provider.CompileAssemblyFromSource(parameters, code);
			// If there is any compile error, all diagnostics are returned and nothing is run.
			if (results.Errors.HasErrors)
			{
				string err = "Compile error: ";
				foreach (CompilerError error in results.Errors)
				{
					err += "\r\n" + error.ToString();
				}
				return err;
			}

			Module module = results.CompiledAssembly.GetModules()[0];
			Type t = null;
			MethodInfo m = null;
			// Cleared before invoking so that the result holds only this run's output.
			Output.Length = 0;

			// If the module, the type or Main is missing, nothing runs and the empty buffer is
			// returned.
			if (module != null)
				t = module.GetType("Utilities.Temp");

			if (t != null)
				m = t.GetMethod("Main");

			if (m != null)
				m.Invoke(null, null);
			return Output.ToString();
		}

		private void DebugConsole_Shown(object sender, EventArgs e)
		{
			// Scans non-GAC assemblies for static fields of type BooleanSwitch. Each non-null
			// switch becomes an item labelled with its name and description, checked according to
			// Enabled. Assemblies whose types fail to load are skipped.
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (!assembly.GlobalAssemblyCache)
				{
					try
					{
						foreach (Type type in assembly.GetTypes())
						{
							foreach (FieldInfo field in type.GetFields(BindingFlags.Public |
								BindingFlags.NonPublic |
								BindingFlags.Static))
							{
								if (field.FieldType == typeof(BooleanSwitch))
								{
									BooleanSwitch sw = field.GetValue(null) as BooleanSwitch;
									if (sw != null)
									{
										uiSwitches.Items.Add(
											new DisplayValue(
												string.Format("{0} ({1})", sw.DisplayName, sw.Description), sw), sw.Enabled);
									}
								}
							}
						}
					}
					catch (ReflectionTypeLoadException)
					{
					}
					catch (FileNotFoundException)
					{
					}
				}
			}
		}

		private void uiSwitches_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			// Writes the new check state back to the switch stored at the same index, so the
			// toggle takes effect immediately.
			BooleanSwitch sw = (uiSwitches.Items[e.Index] as DisplayValue).Value as BooleanSwitch;
			sw.Enabled = e.NewValue == CheckState.Checked;
		}
	}
}
