using System;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using LogosResources;

namespace Synozo
{
	/// <summary>
	/// FocusSharer used to pass focus information between Santa Fe, Synozo,
	/// and other applications.
	/// </summary>
	public class FocusSharer : IMessageFilter
	{
		#region Constants
		const int HWND_BROADCAST = 0xffff;
		public const string SFFOCUSMESSAGE = "SantaFeFocus";
		#endregion

		#region Events
		/// <summary>
		/// SendReferenceDelegate is a delegate for sending a scripture reference.
		/// </summary>
		public delegate void SendReferenceDelegate( VerseRef vref );
		/// <summary>
		/// Fired when a scripture focus reference is received.
		/// </summary>
		public event EventHandler ReferenceReceived;
		#endregion

		#region External Functions
		[DllImport( "user32.dll", CharSet = CharSet.Auto, SetLastError=true )]
		private static extern uint RegisterWindowMessage( string lpString );
		[DllImport( "user32.dll", EntryPoint = "PostMessageA", CharSet = CharSet.Auto, SetLastError=true )]
		private static extern uint PostMessage( int hWnd, uint Msg, int wParam, int lParam );
		#endregion

		#region Member data
		private uint focusMessage;
		/// <summary>
		/// A single instance means one message filter is added per process.
		/// </summary>
		public static readonly FocusSharer Instance = new FocusSharer();
		private string reference = "";
		private bool sendToLogos;
		/// <summary>
		/// Reads the shared reference again on Linux, where no window message announces it.
		/// </summary>
		private Timer registryTimer;
		/// <summary>
		/// RegisterWindowMessage returns the same number for the same string in every process,
		/// which is how senders and receivers agree. On Linux nothing is registered: the reference
		/// in the registry is read as it stands now (it raises no event) and then every second.
		/// </summary>
		private FocusSharer()
		{
			if( Utilities.Platform.IsLinux )
			{
				ReceiveContext( FocusTypes.ScriptureReferenceFocus );
				registryTimer = new Timer { Interval = 1000 };
				registryTimer.Tick += ( s, e ) => ReceiveContext( FocusTypes.ScriptureReferenceFocus );
				registryTimer.Start();
				return;
			}

			Application.AddMessageFilter( this );
			focusMessage = RegisterWindowMessage( SFFOCUSMESSAGE );
		}
		#endregion

		#region Properties
		/// <summary>
		/// The current scripture focus reference.
		/// </summary>
		public string ReferenceString
		{
			get
			{
				return reference;
			}
			// Stored and broadcast as given, without the validation the Reference setter applies.
			set
			{
				reference = value;
				SendContext( FocusTypes.ScriptureReferenceFocus, reference );
			}
		}
		public VerseRef Reference
		{
			// Returns null whenever the stored string fails to parse.
			get
			{
				VerseRef vref = new VerseRef();
				vref.Versification = ScrVers.English;
				try
				{
					vref.Parse( reference );
					return vref;
				}
				catch ( VerseRefException )
				{
				}
				return null;
			}
			set
			{
				// Invalid input is ignored silently; verse 0 is accepted. Converting to English
				// versification first means every shared reference uses one versification.
				if ( value.BookNum < 1 || value.ChapterNum < 1 || value.VerseNum < 0 )
					return;
				VerseRef newref = new VerseRef( value.BookNum, value.ChapterNum, value.VerseNum, value.Versification );
				newref.ChangeVersification( ScrVers.English );
				if ( !newref.Valid )
					return;
				reference = newref.ToString();
				SendContext( FocusTypes.ScriptureReferenceFocus, reference );
			}
		}
		public bool SendToLogos
		{
			get
			{
				return sendToLogos;
			}
			set
			{
				sendToLogos = value;
			}
		}
		#endregion

		#region Private functions
		/// <summary>
		/// Transmit the give context out the application boundary.
		/// All focus sharers of the given type will be notified.
		/// </summary>
		/// <param name="focusType">The type of context to be sent</param>
		/// <param name="value">The context value to be sent</param>
		private void SendContext( FocusTypes focusType, string value )
		{
			if ( focusType != FocusTypes.ScriptureReferenceFocus )
				return;
			// The value is written before the broadcast because receivers read it from the
			// registry; the message carries only the focus type.
			RegistryKey santafeReg = Registry.CurrentUser.CreateSubKey( @"Software\SantaFe\Focus\ScriptureReference" );
			if ( santafeReg == null )
			{
				System.Diagnostics.Trace.TraceError( "SantaFe registry not created." );
			}
			else
			{
				santafeReg.SetValue( "", value );
				santafeReg.Close();
				if ( !Utilities.Platform.IsLinux )
					PostMessage( HWND_BROADCAST, focusMessage, ( int )focusType, 0 );
			}
			// A GetLogosVersion of 4 or more uses LogosAccess; anything lower falls back to
			// SendLibronixVerseRef.
			if ( sendToLogos )
			{
                // Try Logos 4 support
				if ( LogosAccess.SingleInstance.GetLogosVersion() >= 4 )
				{
						VerseRef vref = new VerseRef(value,ScrVers.English);
						LogosAccess.SingleInstance.SendReference(vref);
				}
				// Then try Libronix DLS support
				else
				{
					SendLibronixVerseRef( value );
				}
			}

		}

		/// <summary>
		/// Sends the given verse ref to all running Libronix DLS instances.
		/// </summary>
		/// <param name="value">Verse ref.</param>
		private void SendLibronixVerseRef( string value )
		{
			// Failures here, including a reference that doesn't parse and no running instance for
			// GetActiveObject, are swallowed so the setters never throw from this path.
			try
			{
				string libformat = FormatLibronixReference( value );
				if ( libformat == "" )
					return;
				object libapp = Marshal.GetActiveObject( "LibronixDLS.LbxApplication" );
				object app = GetMember( libapp, "Application" );
				object wins = GetMember( libapp, "windows" );
				int count = ( int )GetMember( wins, "count" );
				for ( int index = 0; index < count; index++ )
				{
					object win = GetMember( wins, "Item", index );
					string wintype = GetMember( win, "Type" ) as string;
					if ( wintype == "resource" )
					{
						object info = GetMember( win, "Info" );
						object datatype = GetMember( info, "ActiveDataType" );
						if ( datatype is string && ( ( string )datatype ).ToLowerInvariant().StartsWith( "bible" ) )
							GetMember( info, "GoToReference", libformat );
					}
				}
			}
			catch ( Exception )
			{
			}
		}
		/// <summary>
		/// Gets a member of the given target object by name.
		/// </summary>
		/// <param name="target">Target object.</param>
		/// <param name="name">Name of the member to fetch.</param>
		/// <param name="args">Optional arguments to indexed properties and methods.</param>
		/// <returns></returns>
		private object GetMember( object target, string name, params object[] args )
		{
			// Late-bound call so no interop assembly is needed; the flags allow a property read or
			// a method call under one name.
			return target.GetType().InvokeMember( name, BindingFlags.DeclaredOnly |
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
				BindingFlags.InvokeMethod | BindingFlags.GetProperty, null, target, args );
		}

		/// <summary>
		/// Get focus stuff
		/// </summary>
		/// <param name="focusType"></param>
		private void ReceiveContext( FocusTypes focusType )
		{
			if ( focusType != FocusTypes.ScriptureReferenceFocus )
				return;
			RegistryKey santafeReg = Registry.CurrentUser.OpenSubKey( @"Software\SantaFe\Focus\ScriptureReference" );
			if ( santafeReg == null )
				return;
			string st = santafeReg.GetValue( "" ) as string;
			santafeReg.Close();
			// A broadcast sent by this instance can come back to it; since reference already
			// matches, it raises no event.
			if ( st != null && st != reference )
			{
				reference = st;
				// When there is more than one word the first is upper-cased, e.g. "gen 1:1"
				// becomes "GEN 1:1".
				string[] strs = reference.Split( ' ' );
				if ( strs.Length > 1 )
				{
					strs[0] = strs[0].ToUpperInvariant();
					reference = String.Join( " ", strs );
				}
				if ( ReferenceReceived != null )
					ReferenceReceived( this, EventArgs.Empty );
			}
		}
		#endregion

		#region IMessageFilter Members
		/// <summary>
		/// Filters out a message before it is dispatched.
		/// </summary>
		/// <param name="m">The message to be dispatched. You cannot modify this message.</param>
		/// <returns>
		/// true to filter the message and stop it from being dispatched; false to allow the message to continue to the next filter or control.
		/// </returns>
		public bool PreFilterMessage( ref Message m )
		{
			if ( m.Msg == focusMessage )
				ReceiveContext( ( FocusTypes )m.WParam.ToInt32() );
			// Always false so other filters and windows still get the message.
			return false;
		}

		#endregion

		/// <summary>
		/// Convert a verse ref string in PT format to Libronix format.
		/// </summary>
		/// <param name="data">Verse ref string in PT format</param>
		/// <returns>Verse ref in Libronix format</returns>
		private string FormatLibronixReference( string data )
		{
			// Books 1-39 keep their number, 40-66 gain 21, 67-86 use the fixed table and any other
			// book gives an empty string. Book 40, chapter 5, verse 3 becomes "bible.61.5.3".
			int alib;
			VerseRef vref = new VerseRef();
			vref.Versification = ScrVers.English;
			vref.Parse( data );
			if ( !vref.Valid )
				return "";
			if ( vref.BookNum > 87 )
				return "";
			if ( vref.BookNum < 40 )
				alib = vref.BookNum;
			else if ( vref.BookNum > 39 && vref.BookNum < 67 )
				alib = vref.BookNum + 21;
			else if ( vref.BookNum == 67 )
				alib = 40;
			else if ( vref.BookNum == 68 )
				alib = 41;
			else if ( vref.BookNum == 69 )
				alib = 42;
			else if ( vref.BookNum == 70 )
				alib = 43;
			else if ( vref.BookNum == 71 )
				alib = 44;
			else if ( vref.BookNum == 72 )
				alib = 45;
			else if ( vref.BookNum == 73 )
				alib = 46;
			else if ( vref.BookNum == 74 )
				alib = 47;
			else if ( vref.BookNum == 75 )
				alib = 48;
			else if ( vref.BookNum == 76 )
				alib = 49;
			else if ( vref.BookNum == 77 )
				alib = 50;
			else if ( vref.BookNum == 78 )
				alib = 51;
			else if ( vref.BookNum == 79 )
				alib = 55;
			else if ( vref.BookNum == 80 )
				alib = 57;
			else if ( vref.BookNum == 81 )
				alib = 52;
			else if ( vref.BookNum == 82 )
				alib = 56;
			else if ( vref.BookNum == 83 )
				alib = 53;
			else if ( vref.BookNum == 84 )
				alib = 54;
			else if ( vref.BookNum == 85 )
				alib = 58;
			else if ( vref.BookNum == 86 )
				alib = 59;
			else
				return "";
			return string.Format("bible.{0}.{1}.{2}", alib, vref.Chapter, vref.Verse);
		}
	}
}
