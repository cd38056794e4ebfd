// Stand-in for two types of the outside utilities library (namespace SOLTATRO.Utils): IRefreshable,
// the base of 013's IRefreshCache (no member of it is called), and ArrayPtr, the native buffer that
// 010's COM wrappers hand (through ArrayPtrMarshaler) to the native view library to fill.
using System;

namespace SOLTATRO.Utils
{
	public interface IRefreshable
	{
	}

	/// <summary>A buffer in native memory, passed to COM as its pointer.</summary>
	public class ArrayPtr
	{
		public ArrayPtr(IntPtr ptr)
		{
			IntPtr = ptr;
		}

		public IntPtr IntPtr { get; private set; }
	}
}
