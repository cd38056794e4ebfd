/*
 * Count and index access to diff list items, returned as untyped objects.
 */
using System;

namespace Synozo.UsfmDiff
{
    public interface IDiffList
    {
        int Count();

        Object GetByIndex(int index);
    }
}
