/*
 * A DataGridView subclass that adds no members of its own.
 */
using System.Windows.Forms;

namespace Utilities
{
    public class DataGridView2 : DataGridView
    {
    }
}
