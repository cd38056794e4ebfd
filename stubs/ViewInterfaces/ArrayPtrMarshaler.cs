// Stand-in for the custom marshaler of the outside COM interface library that 010's COM wrappers name by
// string ("SOLTATRO.FieldWorks.Common.COMInterfaces.ArrayPtrMarshaler") for their ArrayPtr arguments: it
// hands the native side the ArrayPtr's own buffer, and the ArrayPtr's owner frees it.
using System;
using System.Runtime.InteropServices;
using SOLTATRO.Utils;

namespace SOLTATRO.FieldWorks.Common.COMInterfaces
{
	public class ArrayPtrMarshaler : ICustomMarshaler
	{
		public static ICustomMarshaler GetInstance(string cookie)
		{
			return new ArrayPtrMarshaler();
		}

		public IntPtr MarshalManagedToNative(object managedObj)
		{
			ArrayPtr array = managedObj as ArrayPtr;
			return array == null ? IntPtr.Zero : array.IntPtr;
		}

		public object MarshalNativeToManaged(IntPtr pNativeData)
		{
			return new ArrayPtr(pNativeData);
		}

		public void CleanUpNativeData(IntPtr pNativeData)
		{
		}

		public void CleanUpManagedData(object managedObj)
		{
		}

		public int GetNativeDataSize()
		{
			return -1;
		}
	}
}
