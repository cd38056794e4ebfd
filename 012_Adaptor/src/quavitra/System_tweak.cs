/*
 * Holds shared interop definitions: a delegate for UI-update events, Win32 keyboard message
 * constants, a point struct laid out for native marshaling, and OLE close options.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace quavitra
{
   public delegate void UpdateUIHandler(System.Object sender, HtmlUpdateUIEventArgs e);

   internal struct WM
   {
      public const int KEYFIRST = 0x100;
      /// <summary>
      /// Together with KEYFIRST this bounds the keyboard message range, so a message m is a key
      /// message when 0x100 &lt;= m &lt;= 0x108.
      /// </summary>
      public const int KEYLAST = 0x108;
      public const int KEYDOWN = 0x100;
      public const int KEYUP = 0x101;
   }
   
   //----------------------
   // w32 object classes
   //----------------------
   
   [StructLayout(LayoutKind.Sequential)]
      [ComVisible(true)]
      public struct win32POINT
   {
      public int x;
      public int y;
   }
     
   //----------------------
   // COM defines
   //----------------------
   
   public enum tagOLECLOSE
   {
      OLECLOSE_SAVEIFDIRTY = 0,
      OLECLOSE_NOSAVE = 1,
      OLECLOSE_PROMPTSAVE = 2,
   }
}
