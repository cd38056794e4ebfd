/*
 * Declares the four-way comparison result plus comparator and measure delegates over objects.
 */
namespace Tenuto.Datatype.XSDLib
{
	using System;

	// Value space order

	public enum Order
	{
		LESS,
		EQUAL,
		GREATER,
		UNDECIDABLE
	};

	public delegate Order Comparator(Object o1, Object o2);

	public delegate int Measure(Object o);
}
