/*
 * A fixed-size grid filled with one value at creation, written cell by cell with Set and searched
 * over rectangles with Any.
 */
namespace DiscountEngine.Core
{
    public enum MatchesAreCombinable
    {
        Always,
        Never,
        Sometimes,
        Unrelated
    }

    public class Matrix<T>
    {
        private readonly T[,] _cells;

        public Matrix(int rows, int columns, T defaultValue)
        {
            _cells = new T[rows, columns];
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < columns; j++)
                    _cells[i, j] = defaultValue;
        }

        /// <summary>
        /// The value comes before its row and column.
        /// </summary>
        public void Set(T value, int row, int column)
        {
            _cells[row, column] = value;
        }

        /// <summary>
        /// True when a cell in rows fromRow..toRow and columns fromColumn..toColumn (inclusive) satisfies the predicate.
        /// </summary>
        public bool Any(int fromRow, int toRow, int fromColumn, int toColumn, Func<T, bool> predicate)
        {
            // The bounds are inclusive: Any(0, 1, 2, 2, p) checks cells (0,2) and (1,2). An index
            // outside the grid throws IndexOutOfRangeException, and fromRow greater than toRow
            // returns false.
            for (int i = fromRow; i <= toRow; i++)
                for (int j = fromColumn; j <= toColumn; j++)
                    if (predicate(_cells[i, j]))
                        return true;
            return false;
        }
    }
}
