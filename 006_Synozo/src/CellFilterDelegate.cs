namespace Synozo
{
	/// <summary>
	/// Delegate that decides whether the cell at the given position passes a filter.
	///	</summary>
	///	<param name="RowIndex">The row index of the cell to verify. </param>
	///	<param name="ColumnIndex">The column index of the cell to verify. </param>
	public delegate bool CellFilterDelegate(int RowIndex, int ColumnIndex);
}
