using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SOLTATRO.Utils;

namespace SOLTATRO.FieldWorks.Common.COMInterfaces
{
	/// <summary>
	/// Source file contains the class VwPropertyStore.
	/// </summary>
	[ComImport]
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[Guid("CB59916A-C532-4a57-8CB4-6E1508B4DEC1")]
	internal class _VwPropertyStoreClass
		: VwPropertyStore, IVwPropertyStore
	{
		/// <summary>
		/// Indexer.  You can get ints stored in a PropertyStore
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern int get_IntProperty(int nID);

		/// <summary>
		/// Indexer.  You can get strings stored in a PropertyStore
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern string get_StringProperty(int sp);

		/// <summary>
		/// This method translates various font properties from a TsTextProps to the
		/// chrp.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern LgCharRenderProps get_ChrpFor(ITsTextProps _ttp);

		/// <summary>
		/// Sets the stylesheet.
		/// </summary>
		public virtual extern IVwStylesheet Stylesheet
		{
			// Write-only, and the same holds for WritingSystemFactory. Set both before asking for
			// derived properties or render props, because those calls read the store's styles and
			// writing systems.
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}

		/// <summary>
		/// Sets the writing system factory
		/// </summary>
		public virtual extern ILgWritingSystemFactory WritingSystemFactory
		{
			// There is no getter, so code that needs the factory must keep its own reference to
			// it.
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}

		/// <summary>
		/// Gets the parent store or null
		/// </summary>
		public virtual extern IVwPropertyStore ParentStore
		{
			// Null at the root of the chain; code that walks upward through stores must stop when
			// it reaches null.
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// Gets the text props contained by this store
		/// </summary>
		public virtual extern ITsTextProps TextProps
		{
			// Gives the text props this store holds, not the values it has derived from them; use
			// get_IntProperty or get_StringProperty for resolved values.
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// This is the 'derivation in proper context' routine.
		/// </summary>
		/// <param name="_ttp">Text Properties to get</param>
		/// <returns>property store</returns>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern IVwPropertyStore get_DerivedPropertiesForTtp(ITsTextProps _ttp);
	}
}
